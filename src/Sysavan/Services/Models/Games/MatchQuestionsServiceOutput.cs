/*
 * Pairs an encrypted games JSON string with the game's modified date.
 */
using System;

namespace Sysavan.Services.Models.Games
{
    public class MatchQuestionsServiceOutput
    {
        public string encryptedGamesJson { get; set; }

        public DateTime gameModifiedDate { get; set; }
    }
}
