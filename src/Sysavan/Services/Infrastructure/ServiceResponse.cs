/*
 * Carries the outcome of a service call as flags, an HTTP status, a result code and an error
 * message. A generic subclass adds a typed output. Responses are built from an IHttpResponse,
 * copied from another response, or created as success or no-internet results.
 * ServiceResponseHandler sets isHandled through the internal Handle.
 */
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;

namespace Sysavan.Services.Infrastructure
{
    public class ServiceResponse<TOutput> : ServiceResponse
    {
        public TOutput output { get; protected set; }

        public ServiceResponse(IHttpResponse httpResponse, TOutput output) : base(httpResponse)
        {
            this.output = output;
        }

        /// <summary>
        /// Copies every field of the given response, isHandled and isInternetNotReachable included,
        /// then attaches the new output.
        /// </summary>
        public ServiceResponse(ServiceResponse serviceResponse, TOutput output) : base(serviceResponse)
        {
            this.output = output;
        }

        public ServiceResponse() { }

        /// <summary>
        /// Protected so that CreateSucceededResponse can set output and then fill the status fields
        /// in its initializer.
        /// </summary>
        protected ServiceResponse(TOutput output)
        {
            this.output = output;
        }

        public static ServiceResponse<TOutput> CreateSucceededResponse(TOutput output)
        {
            // Flags not set here stay false and errorMessage stays null.
            return new ServiceResponse<TOutput>(output)
            {
                resultCode = ApiResultCode.Ok,
                httpStatusCode = 200,
                isSucceeded = true,
            };
        }

        /// <summary>
        /// Hides the base method only to return the typed response; the same object is changed
        /// either way. This lets callers pass new
        /// ServiceResponse&lt;T&gt;().MarkAsUnreachableInternet() straight to a typed callback.
        /// </summary>
        public new ServiceResponse<TOutput> MarkAsUnreachableInternet()
        {
            base.MarkAsUnreachableInternet();

            return this;
        }
    }

    public class ServiceResponse
    {
        public string errorMessage { get; protected set; }
        public long httpStatusCode { get; protected set; }
        public bool isHandled { get; protected set; }
        public bool isHttpError { get; protected set; }
        public bool isInternetNotReachable { get; protected set; }
        public bool isNetworkError { get; protected set; }
        public bool isServiceError { get; protected set; }
        public bool isSucceeded { get; protected set; }
        public ApiResultCode resultCode { get; protected set; }

        /// <summary>
        /// Copies seven fields. isInternetNotReachable and isHandled stay false, and isServiceError
        /// takes the response's isApiError.
        /// </summary>
        public ServiceResponse(IHttpResponse httpResponse)
        {
            errorMessage = httpResponse.errorMessage;
            httpStatusCode = httpResponse.httpStatusCode;
            isServiceError = httpResponse.isApiError;
            isHttpError = httpResponse.isHttpError;
            isNetworkError = httpResponse.isNetworkError;
            isSucceeded = httpResponse.isSucceeded;
            resultCode = httpResponse.resultCode;
        }

        public ServiceResponse(ServiceResponse serviceResponse)
        {
            errorMessage = serviceResponse.errorMessage;
            httpStatusCode = serviceResponse.httpStatusCode;
            isServiceError = serviceResponse.isServiceError;
            isHttpError = serviceResponse.isHttpError;
            isInternetNotReachable = serviceResponse.isInternetNotReachable;
            isNetworkError = serviceResponse.isNetworkError;
            isSucceeded = serviceResponse.isSucceeded;
            resultCode = serviceResponse.resultCode;
            isHandled = serviceResponse.isHandled;
        }

        public ServiceResponse() { }

        public static ServiceResponse CreateSucceededResponse()
        {
            return new ServiceResponse()
            {
                resultCode = ApiResultCode.Ok,
                httpStatusCode = 200,
                isSucceeded = true,
            };
        }

        public ServiceResponse MarkAsUnreachableInternet()
        {
            // isSucceeded is not touched, so a freshly constructed response stays unsucceeded
            // while reporting the network error.
            isNetworkError = true;
            isInternetNotReachable = true;

            return this;
        }

        /// <summary>
        /// Set to true by ServiceResponseHandler when the response preprocessor claims the
        /// response.
        /// </summary>
        internal void Handle(bool value)
        {
            isHandled = value;
        }
    }
}
