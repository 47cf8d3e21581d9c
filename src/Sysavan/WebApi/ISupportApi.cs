/*
 * Declares support coroutine calls for sending reports, listing them by ReportType, deleting them
 * by id, and submitting a rating; only the listing returns a payload.
 */
using System.Collections;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Support;

namespace Sysavan.WebApi
{
    public interface ISupportApi
    {
        IEnumerator DeleteReport(long reportId, System.Action<HttpResponse> callback);
        IEnumerator GetReports(ReportType reportType, System.Action<HttpResponse<ReportApiOutput[]>> callback);
        IEnumerator Rate(RateApiInput input, System.Action<HttpResponse> callback);
        IEnumerator SendReport(SendReportApiInput input, System.Action<HttpResponse> callback);
    }
}
