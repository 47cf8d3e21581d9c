/*
 * Decides whether a dotted version string is at least a required one by comparing integer parts
 * left to right, padding the shorter with zeros.
 */
using System;
using System.Linq;

namespace Sysavan.Services.Infrastructure
{
    public static class PlatformVersion
    {
        public static bool IsUpToDate(string currentVersion, string requiredVersion)
        {
            var current = Parse(currentVersion);
            var required = Parse(requiredVersion);
            for (var i = 0; i < Math.Max(current.Length, required.Length); i++)
            {
                var c = i < current.Length ? current[i] : 0;
                var r = i < required.Length ? required[i] : 0;
                // The first differing part decides: 1.10 against 1.9 gives true, and 1.2 against
                // 1.2.0 ties and returns true.
                if (c != r)
                    return c > r;
            }
            return true;
        }

        private static int[] Parse(string version)
        {
            // Null becomes empty; a non-numeric part counts as 0.
            return (version ?? "").Split('.').Select(part => int.TryParse(part, out var n) ? n : 0).ToArray();
        }
    }
}
