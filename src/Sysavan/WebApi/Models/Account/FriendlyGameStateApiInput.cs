/*
 * Input model holding one FriendlyGameRequest value.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.WebApi.Models.Account
{
    public class FriendlyGameStateApiInput
    {
        public FriendlyGameRequest friendlyGameRequest { get; set; }
    }
}
