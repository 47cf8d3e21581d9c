/*
 * Encrypted games JSON together with the game's modified date.
 */
using System;

namespace Sysavan.WebApi.Models.Games
{
    public class MatchQuestionsApiOutput
    {
        public string encryptedGamesJson { get; set; }
        public DateTime gameModifiedDate { get; set; }
    }
}
