/*
 * Fetches the data the client needs at startup. GetGameData posts a caller-built input object, and
 * GetStartupData sends a GET with one identifying pair. Each passes a typed result to its callback
 * after the coroutine waits out the request, and neither uses a pending-request service.
 */
using System;
using System.Collections;
using Sysavan.Core.Json;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Startup;

namespace Sysavan.WebApi
{
    public class StartupApi : IStartupApi
    {
        private readonly IHttpRequest _httpRequest;
        private readonly IHttpResponseHandler _httpResponseHandler;
        private readonly IJsonService _jsonService;
        private readonly IUrlService _urlService;

        public StartupApi(IHttpRequest httpRequest,
            IUrlService urlService,
            IJsonService jsonService,
            IHttpResponseHandler httpResponseHandler)
        {
            _httpRequest = httpRequest;
            _urlService = urlService;
            _jsonService = jsonService;
            _httpResponseHandler = httpResponseHandler;
        }

        public IEnumerator GetGameData(GameDataApiInput input, Action<HttpResponse<GameDataApiOutput>> callback)
        {
            // The caller's input object is serialized whole, so every field it holds goes into the
            // body and nothing is checked here.
            string jsonContent = _jsonService.Serialize(input);

            var request = _httpRequest.Post(_urlService.CreateUrl("Startup/GetGameData"), jsonContent);
            yield return request.SendWebRequest();

            callback(_httpResponseHandler.Handle<GameDataApiOutput>(request));
        }

        public IEnumerator GetStartupData(int marketId, Action<HttpResponse<StartupDataApiOutput>> callback)
        {
            // The market id is sent under the parameter name "platform" in decimal text, so 3
            // becomes "3".
            var request = _httpRequest.Get(_urlService.CreateUrl("Startup/GetStartupData"), "platform", marketId.ToString());
            yield return request.SendWebRequest();

            callback(_httpResponseHandler.Handle<StartupDataApiOutput>(request));
        }
    }
}
