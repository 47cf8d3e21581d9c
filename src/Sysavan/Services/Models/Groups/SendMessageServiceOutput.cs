/*
 * Holds only the id of a sent message.
 */
namespace Sysavan.Services.Models.Groups
{
    public class SendMessageServiceOutput
    {
        public long id { get; set; }
    }
}
