/*
 * Minimal user with an id and a display name, copied into the flat fields of the group event
 * models.
 */
namespace Sysavan.Services.Models.Groups.Events.Internals
{
    internal class InternalGroupUser
    {
        public string displayName { get; set; }

        public long id { get; set; }
    }
}
