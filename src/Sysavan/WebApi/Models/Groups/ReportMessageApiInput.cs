/*
 * Input model holding one group chat id.
 */
namespace Sysavan.WebApi.Models.Groups
{
    public class ReportMessageApiInput
    {
        public long groupChatId { get; set; }
    }
}
