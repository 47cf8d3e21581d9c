/*
 * Minimal user reference for group events: a numeric id plus a display name.
 */
namespace Sysavan.Services.Models.Groups.Events
{
    public class GroupUser
    {
        public string displayName { get; set; }
        public long id { get; set; }
    }
}
