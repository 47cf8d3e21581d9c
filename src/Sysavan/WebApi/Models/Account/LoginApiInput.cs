/*
 * Login fields: email, password, encrypted device id, a nullable user id, and the platform number
 * and version.
 */
namespace Sysavan.WebApi.Models.Account
{
    public class LoginApiInput
    {
        public string email { get; set; }
        public string encryptedDeviceId { get; set; }
        public string password { get; set; }
        public int platform { get; set; }
        public string platformVersion { get; set; }
        public long? userId { get; set; }
    }
}
