/*
 * Encrypted games JSON together with a last-update value in ticks.
 */
namespace Sysavan.WebApi.Models.Games
{
    public class RankedMatchQuestionsApiOutput 
    {
        public string encryptedGamesJson { get; set; }
        public long gameLastUpdateTicks { get; set; }
    }
}
