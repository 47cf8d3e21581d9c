/*
 * Input model holding one notification-enabled flag.
 */
namespace Sysavan.WebApi.Models.Account
{
    public class NotificationApiInput
    {
        public bool notificationEnabled { get; set; }
    }
}
