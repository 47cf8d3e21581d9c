/*
 * Input model holding one user id.
 */
namespace Sysavan.WebApi.Models.Groups
{
    public class KickApiInput
    {
        public long userId { get; set; }
    }
}
