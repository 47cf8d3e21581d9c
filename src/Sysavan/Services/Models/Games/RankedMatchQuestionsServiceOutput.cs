/*
 * Pairs an encrypted games JSON string with a long last-update value.
 */
namespace Sysavan.Services.Models.Games
{
    public class RankedMatchQuestionsServiceOutput
    {
        public string encryptedGamesJson { get; set; }

        public long gameLastUpdateTicks { get; set; }
    }
}
