/*
 * Entity with a string id kept separate from the inherited entityId.
 */
namespace Sysavan.Domain.Genuines
{
    public class DeviceId : Entity
    {
        public string id { get; set; }
    }
}
