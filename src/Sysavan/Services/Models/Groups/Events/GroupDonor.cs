/*
 * Pairs a group user with the donate amount recorded for them.
 */
namespace Sysavan.Services.Models.Groups.Events
{
    public class GroupDonor
    {
        public int donate { get; set; }
        public GroupUser user { get; set; }
    }
}
