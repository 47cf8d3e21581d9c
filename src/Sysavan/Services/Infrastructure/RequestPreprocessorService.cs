/*
 * Prepares each outgoing UnityWebRequest in Set: a timeout outside the editor, a bearer token from
 * IUserTokenService, and JSON and gzip headers.
 */
using Sysavan.WebApi.Infrastructure;
using UnityEngine;
using UnityEngine.Networking;

namespace Sysavan.Services.Infrastructure
{
    public class RequestPreprocessorService : IHttpPreprocessor
    {
        private readonly IUserTokenService _userTokenService;

        public RequestPreprocessorService(IUserTokenService userTokenService)
        {
            _userTokenService = userTokenService;
        }

        public void Set(UnityWebRequest request)
        {
            // The timeout is 15 seconds on devices. In the editor it is left unchanged.
            if (!Application.isEditor)
                request.timeout = 15;

            // When tokens is null, the header is sent as Bearer with an empty token.
            request.SetRequestHeader("Authorization", $"Bearer {_userTokenService.tokens?.accessToken}");
            request.SetRequestHeader("Content-type", "application/json; charset=UTF-8");
            request.SetRequestHeader("Accept-Encoding", "gzip");
        }
    }
}
