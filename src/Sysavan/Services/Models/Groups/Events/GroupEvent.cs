/*
 * Base for the group events; holds the user each derived event refers to.
 */
namespace Sysavan.Services.Models.Groups.Events
{
    public class GroupEvent
    {
        public GroupUser user { get; set; }
    }
}
