/*
 * Pairs an integer level with an integer capacity.
 */
namespace Sysavan.Domain.Levels
{
    public class LevelDescriptor 
    {
        public int capacity { get; set; }
        public int level { get; set; }
    }
}
