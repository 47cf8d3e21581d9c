/*
 * Group snapshot with id, title, badge and score, its chat events, member entries and the count of
 * online members.
 */
using System.Collections.Generic;

namespace Sysavan.WebApi.Models.Groups
{
    public class GroupDataApiOutput
    {
        public int badge { get; set; }
        public List<GroupEventApiOutput> chats { get; set; }
        public long id { get; set; }
        public List<GroupDetailsMemberApiOutput> members { get; set; }
        public int onlineMemberCount { get; set; }
        public int score { get; set; }
        public string title { get; set; }
    }
}
