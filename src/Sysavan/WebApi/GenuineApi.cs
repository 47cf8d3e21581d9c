/*
 * Sends a device id and an error value to the server's Genuine/SetError endpoint and hands the
 * typed reply to a callback.
 */
namespace Sysavan.WebApi
{
    using System;
    using System.Collections;
    using Sysavan.Core.Json;
    using Sysavan.Domain.Genuines;
    using Sysavan.WebApi.Infrastructure;
    using Sysavan.WebApi.Models.Genuines;
    using UnityEngine.Networking;

    public class GenuineApi : IGenuineApi
    {
        private readonly IHttpRequest _httpRequest;
        private readonly IHttpResponseHandler _httpResponseHandler;
        private readonly IJsonService _jsonService;
        private readonly IUrlService _urlService;

        public GenuineApi(IHttpRequest httpRequest, 
                          IUrlService urlService,
                          IJsonService jsonService, 
                          IHttpResponseHandler httpResponseHandler)
        {
            _httpRequest = httpRequest;
            _urlService = urlService;
            _jsonService = jsonService;
            _httpResponseHandler = httpResponseHandler;
        }

        /// <summary>
        /// Nothing is serialized or sent until the returned enumerator is first advanced. The
        /// request is never registered as pending, because this class takes no pending-request
        /// dependency.
        /// </summary>
        public IEnumerator SubmitError(string deviceId,
                                       GenuineError error,
                                       Action<HttpResponse<GenuineApiOutput>> callback)
        {
            var json = _jsonService.Serialize(new GenuineApiInput
            {
                deviceId = deviceId,
                error = error
            });

            // The device id and error travel together in one GenuineApiInput body.
            var request = _httpRequest.Post(_urlService.CreateUrl("Genuine/SetError"), json);
            yield return request.SendWebRequest();
            callback(_httpResponseHandler.Handle<GenuineApiOutput>(request));
        }
    }
}
