/*
 * Describes a new ranked match: game and round ids, categories, difficulty, encrypted games JSON,
 * turn state, whether this user starts, and the first player's profile.
 */
using Sysavan.Domain.Enums;
using System;

namespace Sysavan.Services.Models.Games
{
    public class NewRankedMatchServiceOutput
    {
        public Category[] categories { get; set; }

        public Difficulty difficulty { get; set; }

        public string encryptedGamesJson { get; set; }

        public UserDetailsModel firstUser { get; set; }

        /// <summary>
        /// Nullable, like `turnStartedDate`, so the turn owner and turn start can be absent.
        /// </summary>
        public bool? firstUserTurn { get; set; }

        public long gameId { get; set; }

        public DateTime gameModifiedDate { get; set; }

        public GameRoundNumber gameRound { get; set; }

        public string gameRoundId { get; set; }

        public bool starter { get; set; }

        public DateTime? turnStartedDate { get; set; }

        /// <summary>
        /// A separate nested copy of the player profile shape. It is not interchangeable with
        /// `NewFriendlyMatchServiceOutput.UserDetailsModel`, even though the members match.
        /// </summary>
        public class UserDetailsModel
        {
            public string avatarPartIds { get; set; }

            public string displayName { get; set; }

            public long id { get; set; }

            public int level { get; set; }
        }
    }
}
