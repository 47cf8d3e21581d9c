/*
 * Wraps a single code string returned by a service call.
 */
namespace Sysavan.Services.Models.Account
{
    public class InviteCodeServiceOutput
    {
        public string code { get; set; }
    }
}
