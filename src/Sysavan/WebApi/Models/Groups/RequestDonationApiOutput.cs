/*
 * Output model holding one long id.
 */
namespace Sysavan.WebApi.Models.Groups
{
    public class RequestDonationApiOutput
    {
        public long id { get; set; }
    }
}
