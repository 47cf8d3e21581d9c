/*
 * Input model holding one chat-enabled flag.
 */
namespace Sysavan.WebApi.Models.Account
{
    public class EnableChatApiInput
    {
        public bool chatEnabled { get; set; }
    }
}
