/*
 * A message as a MessageType tag plus its value string.
 */
namespace Sysavan.Services.Models.Messaging
{
    public class MessageModel
    {
        public MessageType type { get; set; }
        public string value { get; set; }
    }
}
