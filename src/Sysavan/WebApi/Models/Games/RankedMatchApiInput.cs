/*
 * Input model holding one RankedMatchType value.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.WebApi.Models.Games
{
    public class RankedMatchApiInput
    {
        public RankedMatchType type { get; set; }
    }
}
