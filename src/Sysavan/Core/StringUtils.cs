/*
 * Removes every UTF-16 surrogate code unit from the string, so characters stored as surrogate
 * pairs disappear; null or empty input is returned unchanged.
 */
using System.Linq;

namespace Sysavan.Core
{
    public static class StringUtils
    {
        public static string StripSurrogatePairs(this string value)
        {
            if (string.IsNullOrEmpty(value)) return value;

            return new string(value.Where(c => !char.IsSurrogate(c)).ToArray());
        }
    }
}
