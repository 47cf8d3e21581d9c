/*
 * Flat internal form of a role-change event: a nested user is copied into top-level properties.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.Services.Models.Groups.Events.Internals
{
    internal class InternalChangeRoleGroupEvent
    {
        public GroupRole newGroupRole { get; set; }
        public GroupRole oldGroupRole { get; set; }

        /// <summary>
        /// Write-only. Setting it copies id, displayName and groupRole into userId, userDisplayName
        /// and oldGroupRole; a null user is ignored and the earlier values stay.
        /// </summary>
        public InternalChangeRoleGroupUser user
        {
            set
            {
                if (value == null)
                    return;

                userId = value.id;
                userDisplayName = value.displayName;
                oldGroupRole = value.groupRole;
            }
        }

        public string userDisplayName { get; set; }
        public long userId { get; set; }
    }
}
