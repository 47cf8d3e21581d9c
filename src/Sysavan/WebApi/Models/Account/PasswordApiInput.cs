/*
 * Password change input with old and new password strings.
 */
namespace Sysavan.WebApi.Models.Account
{
    public class PasswordApiInput
    {
        public string newPassword { get; set; }
        public string oldPassword { get; set; }
    }
}
