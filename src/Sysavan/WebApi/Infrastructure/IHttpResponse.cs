/*
 * Declares a call's outcome, separating network, HTTP and API failures and exposing the status
 * code, API result code and error message.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.WebApi.Infrastructure
{
    public interface IHttpResponse
    {
        string errorMessage { get; }
        long httpStatusCode { get; }
        bool isApiError { get; }
        bool isHttpError { get; }
        bool isNetworkError { get; }
        bool isSucceeded { get; }
        ApiResultCode resultCode { get; }
    }
}
