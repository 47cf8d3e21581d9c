/*
 * Fields for creating a group: title, description, badge, joining state, minimum level and score
 * to join, and an optional province.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.WebApi.Models.Groups
{
    public class CreateGroupApiInput
    {
        public int badge { get; set; }
        public string description { get; set; }
        public GroupJoiningState joiningState { get; set; }
        public int minLevelToJoin { get; set; }
        public int minScoreToJoin { get; set; }
        public Province? province { get; set; }
        public string title { get; set; }
    }
}
