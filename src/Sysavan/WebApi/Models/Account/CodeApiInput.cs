/*
 * Input model holding a single code string.
 */
namespace Sysavan.WebApi.Models.Account
{
    public class CodeApiInput
    {
        public string code { get; set; }
    }
}
