/*
 * Per-kind counts of reports not yet seen.
 */
namespace Sysavan.Services.Models.Startup.GameData
{
    public class NotSeenReportCountServiceModel
    {
        public int bug { get; set; }
        public int content { get; set; }
        public int criticism { get; set; }
        public int payment { get; set; }
        public int suggestNewFeature { get; set; }
        /// <summary>
        /// Summed on every read and not stored: 1, 0, 2, 0 and 3 give 6.
        /// </summary>
        public int totalValue => bug + content + criticism + payment + suggestNewFeature;
    }
}
