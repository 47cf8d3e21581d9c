/*
 * Holds the serializable host address, API version and ping address used to reach the server.
 */
using System;

namespace Sysavan.WebApi.Infrastructure
{
    [Serializable]
    public class ServerSettings
    {
        public string apiVersion;
        public string hostAddress;
        public string pingAddress = "https://www.google.com";
    }
}
