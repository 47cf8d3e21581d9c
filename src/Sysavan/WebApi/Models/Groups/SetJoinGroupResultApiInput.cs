/*
 * Accept or reject flag for one group chat id.
 */
namespace Sysavan.WebApi.Models.Groups
{
    public class SetJoinGroupResultApiInput
    {
        public bool accepted { get; set; }
        public long groupChatId { get; set; }
    }
}
