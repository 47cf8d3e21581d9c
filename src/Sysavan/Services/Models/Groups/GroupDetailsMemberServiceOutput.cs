/*
 * Describes one member of a group: avatar parts, display name, id, donate, level, score, role and
 * rank.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.Services.Models.Groups
{
    public class GroupDetailsMemberServiceOutput
    {
        public string avatarPartIds { get; set; }
        public string displayName { get; set; }
        public long id { get; set; }
        public int donate { get; set; }
        public int level { get; set; }
        public int score { get; set; }
        public GroupRole role { get; set; }
        public int rank { get; set; }
    }
}
