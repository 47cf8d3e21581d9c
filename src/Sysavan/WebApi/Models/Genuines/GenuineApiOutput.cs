/*
 * Output model holding the quitIfNotGenuine flag.
 */
namespace Sysavan.WebApi.Models.Genuines
{
    public class GenuineApiOutput
    {
        public bool quitIfNotGenuine { get; set; }
    }
}
