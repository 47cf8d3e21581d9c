/*
 * Entity with a reviewed flag and reviewCanceledAtLevel, defaulting to false and zero.
 */
namespace Sysavan.Domain.Reviews
{
    public class ReviewStatus: Entity
    {
        public int reviewCanceledAtLevel { get; set; } = 0;
        public bool reviewed { get; set; } = false;
    }
}
