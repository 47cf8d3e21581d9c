/*
 * Request body to set a group member's role by user id.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.WebApi.Models.Groups
{
    public class ChangeGroupRoleApiInput
    {
        public GroupRole role { get; set; }
        public long userId { get; set; }
    }
}
