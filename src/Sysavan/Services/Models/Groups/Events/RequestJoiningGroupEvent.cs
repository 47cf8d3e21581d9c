/*
 * Group event carrying the text message sent with a join request.
 */
namespace Sysavan.Services.Models.Groups.Events
{
    public class RequestJoiningGroupEvent : GroupEvent
    {
        public string message { get; set; }
    }
}
