/*
 * Group entry in a score ranking: id, title, badge, rank, member count, total score and wins.
 */
namespace Sysavan.WebApi.Models.Groups
{
    public class GroupsByScoreApiOutput 
    {
        public int badge { get; set; }
        public int memberCount { get; set; }
        public int rank { get; set; }
        public string title { get; set; }
        public int totalScore { get; set; }
        public long id { get; set; }
        public int wins { get; set; }
    }
}
