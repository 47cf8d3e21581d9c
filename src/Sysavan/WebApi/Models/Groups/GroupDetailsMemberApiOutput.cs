/*
 * Member entry in a group's details: id, name, level, avatar parts, role, rank, score and donate
 * value.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.WebApi.Models.Groups
{
    public class GroupDetailsMemberApiOutput
    {
        public string avatarPartIds { get; set; }
        public string displayName { get; set; }
        public int donate { get; set; }
        public long id { get; set; }
        public int level { get; set; }
        public int rank { get; set; }
        public GroupRole role { get; set; }
        public int score { get; set; }
    }
}
