/*
 * Filters for a group search. The nullable bounds, province and title can stay unset, while
 * canJoin is a plain bool that defaults to false.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.Services.Models.Groups
{
    public class SearchGroupServiceInput
    {
        public bool canJoin { get; set; }
        public int? maxMemberCount { get; set; }
        public int? maxScore { get; set; }
        public int? minMemberCount { get; set; }
        public int? minScore { get; set; }
        public Province? province { get; set; }
        public string title { get; set; }
    }
}
