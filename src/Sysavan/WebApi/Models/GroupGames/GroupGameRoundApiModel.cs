/*
 * One round of a group game: its index and category, and for each of two users an id, answered
 * count, star count and turn-finished flag.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.WebApi.Models.GroupGames
{
    public class GroupGameRoundApiModel
    {
        public Category category { get; set; }
        /// <summary>
        /// All per-user fields are nullable, so either side may be unfilled.
        /// </summary>
        public int? firstUserAnsweredCount { get; set; }
        public long? firstUserId { get; set; }
        public int? firstUserStarCount { get; set; }
        public bool? firstUserTurnFinished { get; set; }
        public long id { get; set; }
        public int index { get; set; }
        public int? secondUserAnsweredCount { get; set; }
        public long? secondUserId { get; set; }
        public int? secondUserStarCount { get; set; }
        public bool? secondUserTurnFinished { get; set; }
    }
}
