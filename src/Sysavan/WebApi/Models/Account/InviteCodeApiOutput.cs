/*
 * Output model holding a single invite code string.
 */
namespace Sysavan.WebApi.Models.Account
{
    public class InviteCodeApiOutput
    {
        public string code { get; set; }
    }
}
