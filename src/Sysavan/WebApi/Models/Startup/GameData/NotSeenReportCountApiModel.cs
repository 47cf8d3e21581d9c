/*
 * Per-category counts of unseen reports: bug, content, criticism, payment and new-feature
 * suggestions.
 */
namespace Sysavan.WebApi.Models.Startup.GameData
{
    public class NotSeenReportCountApiModel
    {
        public int bug { get; set; }
        public int content { get; set; }
        public int criticism { get; set; }
        public int payment { get; set; }
        public int suggestNewFeature { get; set; }
    }
}
