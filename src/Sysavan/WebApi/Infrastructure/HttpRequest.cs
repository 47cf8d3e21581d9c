/*
 * Builds UnityWebRequest objects for GET and POST without sending them. Each request goes to the
 * optional preprocessor before it is returned, so the caller receives a request that is configured
 * and ready to send.
 */
using Sysavan.Core.Json;
using System;
using System.Text;
using UnityEngine.Networking;

namespace Sysavan.WebApi.Infrastructure
{
    public class HttpRequest : IHttpRequest
    {
        private readonly IHttpPreprocessor _httpPreprocessor;

        public HttpRequest(IHttpPreprocessor httpPreprocessor)
        {
            _httpPreprocessor = httpPreprocessor;
        }

        public UnityWebRequest Get(string url, params string[] keyValues)
        {
            if (keyValues.Length != 0)
            {
                // Arguments come as key, value pairs, so an odd count throws before any request is
                // created; zero arguments leave the url unchanged.
                if ((keyValues.Length % 2) != 0)
                { throw new ArgumentException("keyValues has to be even"); }

                var sb = new StringBuilder(url);
                sb.Append('?');

                // Pairs are appended as given, with no encoding. For example, Get("u", "a", "1",
                // "b", "2") yields "u?a=1&b=2".
                for (int i = 0; i < keyValues.Length; i += 2)
                {
                    if (i > 0)
                    { sb.Append('&'); }
                    sb.Append(keyValues[i]).Append('=').Append(keyValues[i + 1]);
                }

                url = sb.ToString();
            }

            var r = UnityWebRequest.Get(url);
            // A null preprocessor is skipped, and the request is returned as Unity built it.
            _httpPreprocessor?.Set(r);

            return r;
        }

        public UnityWebRequest Post(string url, string data)
        {
            // Put attaches the body as upload data; switching the method to POST keeps that body
            // and changes only the verb.
            var r = UnityWebRequest.Put(url, data);
            r.method = UnityWebRequest.kHttpVerbPOST;
            _httpPreprocessor?.Set(r);

            return r;
        }

        public UnityWebRequest Post(string url, byte[] data)
        {
            var r = UnityWebRequest.Put(url, data);
            r.method = UnityWebRequest.kHttpVerbPOST;
            _httpPreprocessor?.Set(r);

            return r;
        }
    }
}
