/*
 * Full description of a group: its joining settings, province, standings and member list.
 */
using Sysavan.Domain.Enums;
using System.Collections.Generic;

namespace Sysavan.Services.Models.Groups
{
    public class GroupDetailsServiceOutput
    {
        public int badge { get; set; }
        public string description { get; set; }
        public long id { get; set; }
        public GroupJoiningState joiningState { get; set; }
        /// <summary>
        /// Derived and read-only: null members gives 0, and three members give 3. Unlike
        /// GroupDataServiceOutput, nothing here raises events.
        /// </summary>
        public int memberCount
        {
            get
            {
                if (members != null)
                    return members.Count;

                return 0;
            }
        }

        public List<GroupDetailsMemberServiceOutput> members { get; set; }
        /// <summary>
        /// Nullable here, unlike the create and edit inputs, where minLevelToJoin defaults to 1.
        /// </summary>
        public int? minLevelToJoin { get; set; }
        public int? minScoreToJoin { get; set; }
        public Province? province { get; set; }
        public string title { get; set; }
        public int totalScore { get; set; }
        public string uniqueId { get; set; }
        public int wins { get; set; }
    }
}
