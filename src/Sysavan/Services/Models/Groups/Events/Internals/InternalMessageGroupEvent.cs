/*
 * Group chat message event. Assigning the write-only `user` copies its id, display name, avatar
 * parts, role and level into flat fields next to the message text.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.Services.Models.Groups.Events.Internals
{
    internal class InternalMessageGroupEvent
    {
        public string message { get; set; }

        public InternalMessageGroupUser user
        {
            set
            {
                // A null assignment is ignored, so the flat fields keep 0, null or their earlier
                // values rather than being cleared.
                if (value == null)
                    return;
                userId = value.id;
                userDisplayName = value.displayName;
                userAvatarPartIds = value.avatarPartIds;
                userRole = value.groupRole;
                userLevel = value.level;
            }
        }

        public string userAvatarPartIds { get; set; }

        public string userDisplayName { get; set; }

        public long userId { get; set; }

        public int userLevel { get; set; }

        public GroupRole userRole { get; set; }
    }
}
