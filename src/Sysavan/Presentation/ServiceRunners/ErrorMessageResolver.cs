/*
 * Picks the message shown for a failed service response by testing conditions in a fixed order:
 * network error, HTTP 503, other HTTP errors, then the API result code.
 */
using Sysavan.Domain.Enums;
using Sysavan.Services.Infrastructure;

namespace Sysavan.Presentation.ServiceRunners
{
    public class ErrorMessageResolver
    {
        public string Resolve(ServiceResponse serviceResponse)
        {
            if (serviceResponse.isSucceeded)
                new System.ArgumentException("serviceResponse succeeded, asshole!");

            // Tested first, so a response flagged both as a network error and as 503 gets one of
            // the two network messages.
            if (serviceResponse.isNetworkError)
            {
                if (serviceResponse.isInternetNotReachable)
                    return "ارتباط با اینترنت نداری";
                else
                    return "ارتباط با سرور ممکن نیست";
            }

            if (serviceResponse.httpStatusCode == 503)
            {
                return "سرور قادر به پاسخگویی نیست";
            }

            if (serviceResponse.isHttpError)
            {
                // The server's text is shown only for a GeneralError with a non-blank message;
                // anything else gets the fixed generic text.
                if (serviceResponse.resultCode == ApiResultCode.GeneralError && !string.IsNullOrWhiteSpace(serviceResponse.errorMessage))
                {
                    return serviceResponse.errorMessage;
                }
                else
                    return "متاسفانه خطایی رخ داده";
            }

            switch (serviceResponse.resultCode)
            {
                // Unlike the HTTP branch, the server message is returned here without a blank
                // check.
                case ApiResultCode.GeneralError:
                    return serviceResponse.errorMessage;
                default:
                    return "متاسفانه خطایی رخ داده";
            }
        }
    }
}
