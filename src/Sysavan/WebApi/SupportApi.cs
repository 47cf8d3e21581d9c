/*
 * Carries the support features: deleting and listing reports, sending a rating, and sending a
 * report. The three calls that change data serialize their input, register the request with the
 * pending-request service, and send it. They ask the service to drop the request on success before
 * invoking the callback. GetReports is a plain GET filtered by report type, with no registration.
 */
using System;
using System.Collections;
using Sysavan.Core.Json;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Support;

namespace Sysavan.WebApi
{
    public class SupportApi : ISupportApi
    {
        private readonly IHttpRequest _httpRequest;
        private readonly IHttpResponseHandler _httpResponseHandler;
        private readonly IJsonService _jsonService;
        private readonly IPendingRequestService _pendingRequestService;
        private readonly IUrlService _urlService;

        public SupportApi(IHttpRequest httpRequest,
            IUrlService urlService,
            IJsonService jsonService,
            IHttpResponseHandler httpResponseHandler,
            IPendingRequestService pendingRequestService)
        {
            _httpRequest = httpRequest;
            _urlService = urlService;
            _jsonService = jsonService;
            _httpResponseHandler = httpResponseHandler;
            _pendingRequestService = pendingRequestService;
        }

        public IEnumerator DeleteReport(long reportId, Action<HttpResponse> callback)
        {
            // Only the report id goes into the body.
            string jsonContent = _jsonService.Serialize(new DeleteReportApiInput
            {
                reportId = reportId
            });

            var request = _httpRequest.Post(_urlService.CreateUrl("Support/DeleteReport"), jsonContent);
            _pendingRequestService.Store(request);

            yield return request.SendWebRequest();

            // On success the request is dropped before the callback runs.
            _pendingRequestService.DeleteIfRequestSucceeded(request);

            callback(_httpResponseHandler.Handle(request));
        }

        /// <summary>
        /// The ReportType enum is cast to its integer and sent as the "ReportType" pair. For
        /// example, a member whose value is 1 is sent as "1".
        /// </summary>
        public IEnumerator GetReports(ReportType reportType, Action<HttpResponse<ReportApiOutput[]>> callback)
        {
            var request = _httpRequest.Get(_urlService.CreateUrl("Support/GetReports"),
                "ReportType", ((int) reportType).ToString());
            yield return request.SendWebRequest();

            callback(_httpResponseHandler.Handle<ReportApiOutput[]>(request));
        }

        public IEnumerator Rate(RateApiInput input, Action<HttpResponse> callback)
        {
            // The caller-built input is serialized as is, so it must already hold every field the
            // endpoint expects.
            string jsonContent = _jsonService.Serialize(input);

            var request = _httpRequest.Post(_urlService.CreateUrl("Support/Rate"), jsonContent);
            _pendingRequestService.Store(request);

            yield return request.SendWebRequest();

            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }

        public IEnumerator SendReport(SendReportApiInput input, Action<HttpResponse> callback)
        {
            // Same flow as Rate. The whole report object is serialized, stored with the
            // pending-request service for the duration, and dropped from it on success.
            string jsonContent = _jsonService.Serialize(input);

            var request = _httpRequest.Post(_urlService.CreateUrl("Support/SendReport"), jsonContent);
            _pendingRequestService.Store(request);

            yield return request.SendWebRequest();

            _pendingRequestService.DeleteIfRequestSucceeded(request);
            callback(_httpResponseHandler.Handle(request));
        }
    }
}
