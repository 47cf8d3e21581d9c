/*
 * Group event that reports a GroupJoiningStatus value for its user.
 */
namespace Sysavan.Services.Models.Groups.Events
{
    public class JoiningResultGroupEvent : GroupEvent
    {
        public GroupJoiningStatus status { get; set; }
    }
}
