/*
 * Output model holding one long id.
 */
namespace Sysavan.WebApi.Models.Groups
{
    public class SendMessageApiOutput
    {
        public long id { get; set; }
    }
}
