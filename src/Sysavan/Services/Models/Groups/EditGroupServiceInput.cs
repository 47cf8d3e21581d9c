/*
 * Has the same fields and defaults as the create input, including minLevelToJoin starting at 1.
 * The two classes share no base type, so a change to one is not carried to the other.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.Services.Models.Groups
{
    public class EditGroupServiceInput
    {
        public int badge { get; set; }
        public string description { get; set; }
        public GroupJoiningState joiningState { get; set; }
        public int minLevelToJoin { get; set; } = 1;
        public int minScoreToJoin { get; set; }
        public Province? province { get; set; }
        public string title { get; set; }
    }
}
