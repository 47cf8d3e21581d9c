/*
 * Reports an optional error, null when there is none, plus a quit-if-not-genuine flag.
 */
using Sysavan.Domain.Genuines;

namespace Sysavan.Services.Models.Genuines
{
    public class GenuineServiceOutput
    {
        public GenuineError? error { get; set; }

        public bool quitIfNotGenuine { get; set; }
    }
}
