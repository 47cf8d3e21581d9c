/*
 * Entity storing a LevelDescriptor array, null until set, and a modified date.
 */
using System;

namespace Sysavan.Domain.Levels
{
    public class LevelDescriptorsCache: Entity
    {
        public DateTime modifiedDate { get; set; }
        public LevelDescriptor[] levels { get; set; }
    }
}
