/*
 * Group event for a donation request, listing donors, type and capacity.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.Services.Models.Groups.Events
{
    public class RequestDonationGroupEvent : GroupEvent
    {
        RequestDonationGroupUser _user;
        /// <summary>
        /// True once donationCapacity is 2 or more: 1 gives false, while 2 or 3 give true.
        /// </summary>
        public bool capacityReached => donationCapacity >= 2;
        public int donationCapacity { get; set; }
        public GroupDonationType donationType { get; set; }
        public GroupDonor[] donors { get; set; }
        public new RequestDonationGroupUser user { get => _user; set => base.user = _user = value; }
    }
}
