/*
 * One group game between two groups: each side's id, title, badge and points, the start and end
 * dates, the categories as JSON text, and the lists of rounds and participating users.
 */
using Sysavan.WebApi.Models.GroupGames.States;
using System;
using System.Collections.Generic;

namespace Sysavan.WebApi.Models.GroupGames
{
    public class GroupGameApiOutput
    {
        public string categoriesJson { get; set; }
        /// <summary>
        /// Nullable, so a game may have no end date.
        /// </summary>
        public DateTime? endDate { get; set; }
        public int firstGroupBadge { get; set; }
        public long firstGroupId { get; set; }
        public int firstGroupPoints { get; set; }
        public string firstGroupTitle { get; set; }
        public IList<GroupGameRoundApiModel> groupGameRounds { get; set; }
        public IList<GroupGameUserApiModel> groupGameUsers { get; set; }
        public long id { get; set; }
        public int secondGroupBadge { get; set; }
        public long secondGroupId { get; set; }
        public int secondGroupPoints { get; set; }
        public string secondGroupTitle { get; set; }
        public DateTime startDate { get; set; }
    }
}
