/*
 * Donation request event with capacity, type and donors. Its write-only `user` copies a non-null
 * user's id, display name and group role into flat fields, and null is ignored.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.Services.Models.Groups.Events.Internals
{
    internal class InternalRequestDonationGroupEvent
    {
        public int donationCapacity { get; set; }

        public GroupDonationType donationType { get; set; }

        public InternalGroupDonor[] donors { get; set; }

        public InternalRequestDonationGroupUser user
        {
            set
            {
                if (value == null)
                    return;
                userId = value.id;
                userDisplayName = value.displayName;
                userRole = value.groupRole;
            }
        }

        public string userDisplayName { get; set; }

        public long userId { get; set; }

        public GroupRole userRole { get; set; }
    }
}
