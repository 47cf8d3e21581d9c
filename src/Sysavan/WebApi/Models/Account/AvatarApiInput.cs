/*
 * Input model holding a single avatar part id.
 */
namespace Sysavan.WebApi.Models.Account
{
    public class AvatarApiInput
    {
        public int avatarPartId { get; set; }
    }
}
