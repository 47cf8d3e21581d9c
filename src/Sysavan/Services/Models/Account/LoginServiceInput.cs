/*
 * Groups the login fields: email, password, an optional user id, the encrypted device id, market
 * id and version.
 */
namespace Sysavan.Services.Models.Account
{
    public class LoginServiceInput
    {
        public string email { get; set; }

        public string encryptedDeviceId { get; set; }

        public int marketId { get; set; }

        public string password { get; set; }

        public long? userId { get; set; }

        public string version { get; set; }
    }
}
