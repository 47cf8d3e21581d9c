/*
 * Group user extended with avatar parts, level and group role, as carried by message events.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.Services.Models.Groups.Events
{
    public class MessageGroupUser : GroupUser
    {
        public string avatarPartIds { get; set; }
        public int level { get; set; }
        public GroupRole role { get; set; }
    }
}
