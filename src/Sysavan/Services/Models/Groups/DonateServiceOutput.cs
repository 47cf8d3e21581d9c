/*
 * Groups a donation amount with experience and level values in one result.
 */
namespace Sysavan.Services.Models.Groups
{
    public class DonateServiceOutput
    {
        public int donateAmount { get; set; }
        public int experience { get; set; }
        public int level { get; set; }
    }
}
