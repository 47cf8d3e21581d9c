/*
 * Full group details: id, unique id, title, description, badge, joining state, province, total
 * score, wins and members. Minimum level and score to join are nullable here, unlike the create
 * and edit inputs, where they are plain ints.
 */
using Sysavan.Domain.Enums;
using System.Collections.Generic;

namespace Sysavan.WebApi.Models.Groups
{
    public class GroupDetailsApiOutput
    {
        public int badge { get; set; }
        public string description { get; set; }
        public long id { get; set; }
        public GroupJoiningState joiningState { get; set; }
        public List<GroupDetailsMemberApiOutput> members { get; set; }
        public int? minLevelToJoin { get; set; }
        public int? minScoreToJoin { get; set; }
        public Province? province { get; set; }
        public string title { get; set; }
        public int totalScore { get; set; }
        public string uniqueId { get; set; }
        public int wins { get; set; }
    }
}
