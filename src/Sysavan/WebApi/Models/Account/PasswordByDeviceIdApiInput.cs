/*
 * Input pairing a device id string with a user id.
 */
namespace Sysavan.WebApi.Models.Account
{
    public class PasswordByDeviceIdApiInput
    {
        public string deviceId { get; set; }
        public long userId { get; set; }
    }
}
