/*
 * Attaches a human-readable name to an enum member's field, read back by GetDisplayName.
 */
using System;

namespace Sysavan.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class DisplayNameAttribute : Attribute
    {
        public string displayName { get; }

        public DisplayNameAttribute(string displayName)
        {
            this.displayName = displayName;
        }
    }
}
