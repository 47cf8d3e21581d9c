/*
 * Input model holding a single notification token string.
 */
namespace Sysavan.WebApi.Models.Account
{
    public class NotificationTokenApiInput
    {
        public string token { get; set; }
    }
}
