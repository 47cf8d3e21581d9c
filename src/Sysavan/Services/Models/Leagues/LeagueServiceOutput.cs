/*
 * League standings: the top users, the user's own entry and the league end date.
 */
using System;

namespace Sysavan.Services.Models.Leagues
{
    public class LeagueServiceOutput
    {
        public UserServiceOutput[] topUsers { get; set; }
        public UserServiceOutput user { get; set; }
        public DateTime endDate { get; set; }

        /// <summary>
        /// Shared by topUsers and user, so both carry leagueScore next to score, rank and level.
        /// </summary>
        public class UserServiceOutput
        {
            public string avatarPartIds { get; set; }
            public string displayName { get; set; }
            public int level { get; set; }
            public int leagueScore { get; set; }
            public int score { get; set; }
            public int rank { get; set; }
            public long userId { get; set; }
        }
    }
}
