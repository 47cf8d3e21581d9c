/*
 * Group id together with a message text.
 */
namespace Sysavan.WebApi.Models.Groups
{
    public class RequestJoiningGroupApiInput
    {
        public long groupId { get; set; }
        public string message { get; set; }
    }
}
