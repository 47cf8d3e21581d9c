/*
 * Join request event carrying a message. The write-only `user` property copies a non-null user's
 * id and display name into flat fields.
 */
namespace Sysavan.Services.Models.Groups.Events.Internals
{
    internal class InternalRequestJoiningGroupEvent
    {
        public string message { get; set; }

        public InternalGroupUser user
        {
            set
            {
                if (value == null)
                    return;
                userId = value.id;
                userDisplayName = value.displayName;
            }
        }

        public string userDisplayName { get; set; }

        public long userId { get; set; }
    }
}
