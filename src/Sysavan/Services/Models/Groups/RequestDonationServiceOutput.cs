/*
 * Holds only the id of a donation request.
 */
namespace Sysavan.Services.Models.Groups
{
    public class RequestDonationServiceOutput
    {
        public long id { get; set; }
    }
}
