/*
 * Group game start result: a question and the round id.
 */
using Sysavan.Domain.Games.Questions;

namespace Sysavan.Services.Models.GroupGames
{
    public class StartGameServiceOutput
    {
        public Question question { get; set; }
        public long roundId { get; set; }
    }
}
