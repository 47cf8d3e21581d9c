/*
 * Device id paired with a GenuineError value.
 */
using Sysavan.Domain.Genuines;

namespace Sysavan.WebApi.Models.Genuines
{
    public class GenuineApiInput
    {
        public string deviceId { get; set; }
        public GenuineError error { get; set; }
    }
}
