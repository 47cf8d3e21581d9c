/*
 * Pairs a turn's questions with the answers given, as two arrays.
 */
using Sysavan.Domain.Games.Questions;

namespace Sysavan.Services.Models.GroupGames
{
    public class TurnDetailsServiceOutput
    {
        public GroupGameAnswer[] answers { get; set; }

        public Question[] questions { get; set; }
    }
}
