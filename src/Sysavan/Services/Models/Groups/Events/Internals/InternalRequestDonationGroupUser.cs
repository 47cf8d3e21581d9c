/*
 * Adds the requester's group role to the basic group user.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.Services.Models.Groups.Events.Internals
{
    internal class InternalRequestDonationGroupUser : InternalGroupUser
    {
        public GroupRole groupRole { get; set; }
    }
}
