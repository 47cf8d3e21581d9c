/*
 * Encrypted game JSON, the round id and a unique key.
 */
namespace Sysavan.WebApi.Models.GroupGames
{
    public class StartGameApiOutput
    {
        public string encryptedGameJson { get; set; }
        public long roundId { get; set; }
        public string uniqueKey { get; set; }
    }
}
