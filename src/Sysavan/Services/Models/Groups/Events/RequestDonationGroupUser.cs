/*
 * Group user that also carries that user's group role.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.Services.Models.Groups.Events
{
    public class RequestDonationGroupUser : GroupUser
    {
        public GroupRole role { get; set; }
    }
}
