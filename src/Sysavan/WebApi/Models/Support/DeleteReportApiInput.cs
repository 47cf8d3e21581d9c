/*
 * Carries one report identifier, which is zero when never set.
 */
namespace Sysavan.WebApi.Models.Support
{
    public class DeleteReportApiInput
    {
        public long reportId { get; set; }
    }
}
