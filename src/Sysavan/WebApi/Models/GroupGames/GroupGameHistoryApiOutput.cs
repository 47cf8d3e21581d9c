/*
 * Group game summary for the history: both groups' ids, titles, badges and points, with a required
 * end date.
 */
using System;

namespace Sysavan.WebApi.Models.GroupGames
{
    public class GroupGameHistoryApiOutput
    {
        public DateTime endDate { get; set; }
        public int firstGroupBadge { get; set; }
        public long firstGroupId { get; set; }
        public int firstGroupPoints { get; set; }
        public string firstGroupTitle { get; set; }
        public long id { get; set; }
        public int secondGroupBadge { get; set; }
        public long secondGroupId { get; set; }
        public int secondGroupPoints { get; set; }
        public string secondGroupTitle { get; set; }
    }
}
