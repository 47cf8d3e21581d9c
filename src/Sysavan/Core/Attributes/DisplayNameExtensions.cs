/*
 * Finds the enum member's field by name and returns its display name, else ToString, also when no
 * single field matches.
 */
using System;
using System.Reflection;

namespace Sysavan.Core.Attributes
{
    public static class DisplayNameExtensions
    {
        public static string GetDisplayName(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<DisplayNameAttribute>()?.displayName ?? value.ToString();
        }
    }
}
