/*
 * Carries a description and a boolean flag, with no validation.
 */
namespace Sysavan.WebApi.Models.Support
{
    public class RateApiInput
    {
        public string description { get; set; }
        public bool fiveStar { get; set; }
    }
}
