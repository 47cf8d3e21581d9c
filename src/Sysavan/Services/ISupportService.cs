/*
 * Support actions: send reports, list them by type, delete them, and submit a rating with a
 * description and a five-star flag. reviewStatus exposes a review state. CancelReview and
 * ClearCache run synchronously, unlike the calls that return enumerators and answer through
 * callbacks.
 */
using Sysavan.Domain.Enums;
using Sysavan.Domain.Reviews;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Support;
using System;
using System.Collections;

namespace Sysavan.Services
{
    public interface ISupportService
    {
        ReviewStatus reviewStatus { get; }
        void CancelReview();
        void ClearCache();
        IEnumerator DeleteReport(long reportId, Action<ServiceResponse> callback);
        IEnumerator GetReports(ReportType reportType, Action<ServiceResponse<ReportServiceOutput[]>> callback);
        IEnumerator Rate(string description, bool fiveStar, Action<ServiceResponse> callback);
        IEnumerator SendReport(string description, ReportType reportType, Action<ServiceResponse> callback);
    }
}
