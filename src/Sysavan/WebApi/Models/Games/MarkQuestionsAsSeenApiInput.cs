/*
 * Identifies one round by its game id and string round id.
 */
namespace Sysavan.WebApi.Models.Games
{
    public class MarkQuestionsAsSeenApiInput
    {
        public long gameId { get; set; }
        public string gameRoundId { get; set; }
    }
}
