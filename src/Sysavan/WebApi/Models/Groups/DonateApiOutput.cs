/*
 * Donation result: the donated amount plus experience and level values.
 */
namespace Sysavan.WebApi.Models.Groups
{
    public class DonateApiOutput
    {
        public int donateAmount { get; set; }
        public int experience { get; set; }
        public int level { get; set; }
    }
}
