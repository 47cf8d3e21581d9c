/*
 * Identifies the group chat message to delete by its id.
 */
namespace Sysavan.WebApi.Models.Groups
{
    public class DeleteMessageApiInput
    {
        public long groupChatId { get; set; }
    }
}
