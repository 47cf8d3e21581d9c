/*
 * Input model holding one message string.
 */
namespace Sysavan.WebApi.Models.Groups
{
    public class SendMessageApiInput
    {
        public string message { get; set; }
    }
}
