/*
 * Encrypted answers JSON for one round, identified by game id and round id.
 */
namespace Sysavan.WebApi.Models.Games
{
    public class MatchResultApiInput
    {
        public string encryptedAnswersJson { get; set; }
        public long gameId { get; set; }
        public string gameRoundId { get; set; }
    }
}
