/*
 * Results of a group joining request, numbered from zero, with Accepted as the default.
 */
namespace Sysavan.Services.Models.Groups.Events
{
    public enum GroupJoiningStatus
    {
        Accepted = 0,
        Rejected = 1,
        UserIsInGroup = 2,
        UserIsInAnotherGroup = 3
    }
}
