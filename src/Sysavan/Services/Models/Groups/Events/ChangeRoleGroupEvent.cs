/*
 * Group event that adds the previous and new GroupRole to the base user.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.Services.Models.Groups.Events
{
    public class ChangeRoleGroupEvent : GroupEvent
    {
        public GroupRole newGroupRole { get; set; }
        public GroupRole oldGroupRole { get; set; }
    }
}
