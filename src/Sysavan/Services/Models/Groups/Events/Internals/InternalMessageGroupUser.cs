/*
 * Extends the basic group user with avatar part ids, group role and level for message events.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.Services.Models.Groups.Events.Internals
{
    internal class InternalMessageGroupUser : InternalGroupUser
    {
        public string avatarPartIds { get; set; }

        public GroupRole groupRole { get; set; }

        public int level { get; set; }
    }
}
