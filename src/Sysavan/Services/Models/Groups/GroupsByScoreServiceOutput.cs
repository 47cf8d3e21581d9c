/*
 * One row of a group ranking, with rank, total score, wins, badge, title, member count and id.
 */
namespace Sysavan.Services.Models.Groups
{
    public class GroupsByScoreServiceOutput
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
