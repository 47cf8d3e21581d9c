/*
 * Abstract base that gives derived types a string entityId; only subclasses can construct it.
 */
namespace Sysavan.Domain
{
    public abstract class Entity
    {
        public string entityId { get; set; }

        protected Entity() { }
    }
}
