/*
 * Inspects each ServiceResponse for cases the app deals with centrally, and returns whether it
 * took one. ServiceResponseHandler marks a response as handled when this returns true. A 401
 * status or an InvalidToken code clears the stored access token. Three other result codes are
 * passed to callbacks that the owner assigns to the public Action fields.
 */
using Sysavan.Domain.Enums;
using System;
using UnityEngine;

namespace Sysavan.Services.Infrastructure
{
    public class ResponsePreprocessorService : IResponsePreprocessor
    {
        public Action<string> onGeneralError;
        public Action onInvalidateAccessToken;
        public Action<string> onInvalidVersion;
        public Action onYouAreNotInGroup;
        private readonly IUserTokenService _userTokenService;

        public ResponsePreprocessorService(IUserTokenService userTokenService)
        {
            _userTokenService = userTokenService;
        }

        public bool Handle(ServiceResponse serviceResponse)
        {
            // This check comes first, so a 401 wins over any result code. For example, a 401
            // carrying GeneralError only invalidates the token and never calls onGeneralError.
            if (serviceResponse.httpStatusCode == 401 || serviceResponse.resultCode == ApiResultCode.InvalidToken)
            {
                Debug.Log("Invalidate AccessToken");
                // The token is invalidated before onInvalidateAccessToken runs, so a subscriber
                // already sees the invalidated state.
                _userTokenService.InvalidateAccessToken();

                onInvalidateAccessToken?.Invoke();
                return true;
            }
            else
            {
                switch (serviceResponse.resultCode)
                {
                    case ApiResultCode.GeneralError:
                        Debug.Log("General Error");
                        // Returns true even when no callback is assigned, because ?.Invoke simply
                        // skips a null one.
                        onGeneralError?.Invoke(serviceResponse.errorMessage);
                        return true;
                    case ApiResultCode.InvalidVersion:
                        Debug.Log("Invalid Version");
                        onInvalidVersion?.Invoke(serviceResponse.errorMessage);
                        return true;
                    case ApiResultCode.YouAreNotInGroup:
                        Debug.Log("You are not in the group");
                        onYouAreNotInGroup?.Invoke();
                        return true;
                    // Any other result code, Ok included, is left to the caller, and the response
                    // stays unhandled.
                    default:
                        return false;
                }
            }
        }
    }
}
