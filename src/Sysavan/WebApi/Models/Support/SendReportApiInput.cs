/*
 * Carries description text and a ReportType, which defaults to its zero value.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.WebApi.Models.Support
{
    public class SendReportApiInput
    {
        public string description { get; set; }
        public ReportType reportType { get; set; }
    }
}
