/*
 * Encrypted answer JSON for a round id, together with a unique key.
 */
namespace Sysavan.WebApi.Models.GroupGames
{
    public class PlayGameApiInput
    {
        public string encryptedAnswerJson { get; set; }
        public long roundId { get; set; }
        public string uniqueKey { get; set; }
    }
}
