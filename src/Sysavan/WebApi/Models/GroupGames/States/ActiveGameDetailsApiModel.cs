/*
 * Details of an ongoing group game: both groups' ids, titles, badges and points, the start date,
 * and two lists of the same entry type, users and opponents, with each entry carrying a played
 * time.
 */
using System;
using System.Collections.Generic;

namespace Sysavan.WebApi.Models.GroupGames.States
{
    public class ActiveGameDetailsApiModel
    {
        public int firstGroupBadge { get; set; }
        public long firstGroupId { get; set; }
        public int firstGroupPoints { get; set; }
        public string firstGroupTitle { get; set; }
        public IEnumerable<ActiveGameUserApiModel> opponents { get; set; }
        public int secondGroupBadge { get; set; }
        public long secondGroupId { get; set; }
        public int secondGroupPoints { get; set; }
        public string secondGroupTitle { get; set; }
        public DateTime startDate { get; set; }
        public IEnumerable<ActiveGameUserApiModel> users { get; set; }
    }
}
