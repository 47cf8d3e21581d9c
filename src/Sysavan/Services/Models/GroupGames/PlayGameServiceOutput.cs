/*
 * Group game play result: a finished flag and a question.
 */
using Sysavan.Domain.Games.Questions;

namespace Sysavan.Services.Models.GroupGames
{
    public class PlayGameServiceOutput
    {
        public bool finished { get; set; }
        public Question question { get; set; }
    }
}
