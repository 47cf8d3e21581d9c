/*
 * Describes a new friendly match: game id, round and round id, categories, difficulty, turn state
 * and the second player's profile.
 */
using Sysavan.Domain.Enums;
using System;

namespace Sysavan.Services.Models.Games
{
    public class NewFriendlyMatchServiceOutput
    {
        public Category[] categories { get; set; }

        public Difficulty difficulty { get; set; }

        /// <summary>
        /// Nullable, so a response can carry no turn owner and no turn start time.
        /// </summary>
        public bool? firstUserTurn { get; set; }

        public long gameId { get; set; }

        public DateTime modifiedDate { get; set; }

        public GameRoundNumber gameRound { get; set; }

        public string gameRoundId { get; set; }

        public UserDetailsModel secondUser { get; set; }

        public DateTime? turnStartedDate { get; set; }

        /// <summary>
        /// Same members as the nested model in `NewRankedMatchServiceOutput`, but a separate type,
        /// so one cannot be assigned to the other.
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
