/*
 * Checks whether the server answers at its configured ping address and reports the result to a
 * callback as a single bool. It bypasses the URL service and the response handler and reads the
 * status code directly.
 */
using System;
using System.Collections;
using Sysavan.WebApi.Infrastructure;

namespace Sysavan.WebApi
{
    public class PingApi : IPingApi
    {
        private readonly IHttpRequest _httpRequest;
        private readonly ServerSettings _serverSettings;

        public PingApi(IHttpRequest httpRequest, ServerSettings serverSettings)
        {
            _httpRequest = httpRequest;
            _serverSettings = serverSettings;
        }

        public IEnumerator Echo(Action<bool> echoReplied)
        {
            // The address comes from server settings as a full URL, not from the URL service.
            var request = _httpRequest.Get(_serverSettings.pingAddress);

            yield return request.SendWebRequest();


            // Only status 200 counts as a reply. Any other code, such as 204 or 304, is reported
            // as false.
            echoReplied(request.responseCode == 200);
        }
    }
}
