/*
 * Group event naming both the kicked user and the user who kicked.
 */
namespace Sysavan.Services.Models.Groups.Events
{
    public class KickGroupEvent : GroupEvent
    {
        public GroupUser kickedUser { get; set; }
        public GroupUser kickerUser { get; set; }
    }
}
