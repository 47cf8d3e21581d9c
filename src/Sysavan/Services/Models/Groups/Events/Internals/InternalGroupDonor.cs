/*
 * Internal pair of a donate amount and the donating internal user.
 */
namespace Sysavan.Services.Models.Groups.Events.Internals
{
    internal class InternalGroupDonor
    {
        public int donate { get; set; }
        public InternalGroupUser user { get; set; }
    }
}
