/*
 * Loads every level model from the server with one parameterless GET. The handler parses the
 * response into a LevelApiModel array and passes it to the callback once the coroutine has waited
 * out the request.
 */
using System;
using System.Collections;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Levels;

namespace Sysavan.WebApi
{
    public class LevelsApi : ILevelsApi
    {
        private readonly IHttpRequest _httpRequest;
        private readonly IHttpResponseHandler _httpResponseHandler;
        private readonly IUrlService _urlService;

        public LevelsApi(IHttpRequest httpRequest, IUrlService urlService, IHttpResponseHandler httpResponseHandler)
        {
            _httpRequest = httpRequest;
            _urlService = urlService;
            _httpResponseHandler = httpResponseHandler;
        }

        public IEnumerator GetAll(Action<HttpResponse<LevelApiModel[]>> callback)
        {
            var request = _httpRequest.Get(_urlService.CreateUrl("Levels/GetAll"));
            yield return request.SendWebRequest();

            // The array type must match what the server returns, because the handler is asked for
            // exactly LevelApiModel[].
            callback(_httpResponseHandler.Handle<LevelApiModel[]>(request));
        }
    }
}
