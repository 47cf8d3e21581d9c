/*
 * Input model holding one GroupDonationType value.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.WebApi.Models.Groups
{
    public class RequestDonationApiInput
    {
        public GroupDonationType donationType { get; set; }
    }
}
