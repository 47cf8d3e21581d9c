/*
 * Output model holding a single password string.
 */
namespace Sysavan.WebApi.Models.Account
{
    public class PasswordByDeviceIdApiOutput
    {
        public string password { get; set; }
    }
}
