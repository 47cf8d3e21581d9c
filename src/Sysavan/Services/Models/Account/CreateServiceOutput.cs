/*
 * Pairs a user id with a password string as a service result.
 */
namespace Sysavan.Services.Models.Account
{
    public class CreateServiceOutput
    {
        public string password { get; set; }

        public long userId { get; set; }
    }
}
