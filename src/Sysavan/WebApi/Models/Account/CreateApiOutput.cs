/*
 * Created account's user id and its password string.
 */
namespace Sysavan.WebApi.Models.Account
{
    public class CreateApiOutput
    {
        public string password { get; set; }
        public long userId { get; set; }
    }
}
