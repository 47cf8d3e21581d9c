/*
 * Wraps a single password string returned by a service call.
 */
namespace Sysavan.Services.Models.Account
{
    public class PasswordByDeviceIdServiceOutput
    {
        public string password { get; set; }
    }
}
