using System;
using System.Collections;
using Sysavan.WebApi.Infrastructure;

namespace Sysavan.WebApi
{
    public class PingApi : IPingApi
    {
        private readonly IHttpRequest _httpRequest;

        public PingApi(IHttpRequest httpRequest)
        {
            _httpRequest = httpRequest;
        }

        public IEnumerator Echo(Action<bool> echoReplied)
        {
            var request = _httpRequest.Get("https://www.google.com");

            yield return request.SendWebRequest();


            echoReplied(request.responseCode == 200);
        }
    }
}
