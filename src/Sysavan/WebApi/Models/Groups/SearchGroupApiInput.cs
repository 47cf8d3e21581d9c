/*
 * Group search filters: a title, a can-join flag, and nullable member and score bounds and
 * province that may be left unset.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.WebApi.Models.Groups
{
    public class SearchGroupApiInput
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
