/*
 * Input model pairing an email with a password.
 */
namespace Sysavan.WebApi.Models.Account
{
    public class EmailAndPasswordApiInput
    {
        public string email { get; set; }
        public string password { get; set; }
    }
}
