/*
 * One past game as the web API reports it: type, final state, end date, this user's score, points,
 * coins and experience, and whether they started it. It also gives the other player's id, name,
 * level, avatar parts and points.
 */
using Sysavan.Domain.Enums;
using System;

namespace Sysavan.WebApi.Models.Games
{
    public class GameHistoryApiOutput
    {
        public int coins { get; set; }
        public DateTime endDate { get; set; }
        public int experience { get; set; }
        public GameState gameState { get; set; }
        public GameType gameType { get; set; }
        public bool isGameStarter { get; set; }
        public string otherUserAvatarPartIds { get; set; }
        public string otherUserDisplayName { get; set; }
        public int otherUserLevel { get; set; }
        public int otherUserPoints { get; set; }
        /// <summary>
        /// Nullable, so an entry can have no other player id, while the other `otherUser*` fields
        /// stay non-nullable.
        /// </summary>
        public long? otherUserId { get; set; }
        public int score { get; set; }
        public int userPoints { get; set; }
    }
}
