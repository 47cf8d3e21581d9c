/*
 * Summary of a group: badge, id, joining state, member count, title and total score. memberCount
 * is a stored value here, not derived from a list.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.Services.Models.Groups
{
    public class GroupServiceOutput
    {
        public int badge { get; set; }
        public long id { get; set; }
        public GroupJoiningState joiningState { get; set; }
        public int memberCount { get; set; }
        public string title { get; set; }
        public int totalScore { get; set; }
    }
}
