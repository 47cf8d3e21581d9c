/*
 * Input model holding a single display name string.
 */
namespace Sysavan.WebApi.Models.Account
{
    public class DisplayNameApiInput
    {
        public string displayName { get; set; }
    }
}
