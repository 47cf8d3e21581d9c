/*
 * League standings with an end date, an array of top users and one separate user entry.
 */
using System;

namespace Sysavan.WebApi.Models.Leagues
{
    public class LeagueApiOutput
    {
        public DateTime endDate { get; set; }
        public UserApiOutput[] topUsers { get; set; }
        public UserApiOutput user { get; set; }

        /// <summary>
        /// Row type for both: league score sits beside overall score, rank and level.
        /// </summary>
        public class UserApiOutput
        {
            public string avatarPartIds { get; set; }
            public string displayName { get; set; }
            public int leagueScore { get; set; }
            public int level { get; set; }
            public int rank { get; set; }
            public int score { get; set; }
            public long userId { get; set; }
        }
    }
}
