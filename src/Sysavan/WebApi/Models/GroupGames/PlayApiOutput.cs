/*
 * Encrypted game JSON with a unique key and a finished flag.
 */
namespace Sysavan.WebApi.Models.GroupGames
{
    public class PlayApiOutput
    {
        public string encryptedGameJson { get; set; }
        public bool finished { get; set; }
        public string uniqueKey { get; set; }
    }
}
