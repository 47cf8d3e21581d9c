/*
 * Input model holding a single email string.
 */
namespace Sysavan.WebApi.Models.Account
{
    public class EmailApiInput
    {
        public string email { get; set; }
    }
}
