/*
 * Kick event with two users, kicked and kicker. Each is set through a write-only property that
 * copies its id and display name into its own pair of flat fields.
 */
namespace Sysavan.Services.Models.Groups.Events.Internals
{
    internal class InternalKickGroupEvent
    {
        public InternalGroupUser kickedUser
        {
            set
            {
                // A null user is ignored, so this pair keeps its previous or default values and
                // the kicker pair is not affected.
                if (value == null)
                    return;
                kickedUserId = value.id;
                kickedUserDisplayName = value.displayName;
            }
        }

        public string kickedUserDisplayName { get; set; }

        public long kickedUserId { get; set; }

        public InternalGroupUser kickerUser
        {
            set
            {
                if (value == null)
                    return;
                kickerUserId = value.id;
                kickerUserDisplayName = value.displayName;
            }
        }

        public string kickerUserDisplayName { get; set; }

        public long kickerUserId { get; set; }
    }
}
