/*
 * Join-result event whose write-only inputs are flattened when assigned: a user is copied into id
 * and name fields, and `acceptedJoining` is turned into `status`.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.Services.Models.Groups.Events.Internals
{
    internal class InternalJoiningResultGroupEvent
    {
        public bool? acceptedJoining
        {
            set
            {
                if (!value.HasValue)
                    return;
                // True gives `Accepted` and false gives `Rejected`. Null returns early, so
                // `status` keeps its previous value, which for a new object is the enum's default.
                status = value.Value ? GroupJoiningStatus.Accepted : GroupJoiningStatus.Rejected;
            }
        }

        public GroupJoiningStatus status { get; set; }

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
