/*
 * A user's profile statistics: totals of wins, draws and losses, per-category answer counts,
 * level, score, donate and the user's group.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.Services.Models.Users
{
    public class UserStatsServiceOutput
    {
        public string displayName { get; set; }
        public int draws { get; set; }
        public int losses { get; set; }
        /// <summary>
        /// Each StatsModel holds, for its category, correct and incorrect counts at easy, medium
        /// and hard.
        /// </summary>
        public StatsModel[] details { get; set; }
        /// <summary>
        /// Holds only the group's title and badge.
        /// </summary>
        public GroupStatsModel group { get; set; }
        public long id { get; set; }
        public int wins { get; set; }
        public int score { get; set; }
        public int level { get; set; }
        public string avatarPartIds { get; set; }
        public int donate { get; set; }
        public int groupGameStarCount { get; set; }

        public class StatsModel
        {
            public Category category { get; set; }
            public int easyCorrectAnswers { get; set; }
            public int easyIncorrectAnswers { get; set; }
            public int hardCorrectAnswers { get; set; }
            public int hardIncorrectAnswers { get; set; }
            public int mediumCorrectAnswers { get; set; }
            public int mediumIncorrectAnswers { get; set; }
        }

        public class GroupStatsModel
        {
            public string title { get; set; }
            public int badge { get; set; }
        }
    }
}
