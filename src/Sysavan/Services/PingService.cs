/*
 * Wraps the ping API's echo in an enumerator that yields that call's result once, passing the
 * reply callback straight through.
 */
using Sysavan.WebApi;
using System.Collections;
using System;


namespace Sysavan.Services
{
    public class PingService : IPingService
    {
        private readonly IPingApi _pingApi;


        public PingService(IPingApi pingApi)
        {
            _pingApi = pingApi;
        }


        public IEnumerator Echo(Action<bool> echoReplied)
        {
            yield return _pingApi.Echo(echoReplied);
        }
    }
}
