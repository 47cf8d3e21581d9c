/*
 * Wraps each HTTP response in a ServiceResponse, with or without typed output, and passes it to
 * the response preprocessor. When the preprocessor returns true the response is marked handled;
 * otherwise isHandled stays false.
 */
using Sysavan.WebApi.Infrastructure;

namespace Sysavan.Services.Infrastructure
{
    public class ServiceResponseHandler : IServiceResponseHandler
    {
        private readonly IResponsePreprocessor _responsePreprocessor;

        public ServiceResponseHandler(IResponsePreprocessor responsePreprocessor)
        {
            _responsePreprocessor = responsePreprocessor;
        }

        public ServiceResponse<TOutput> Handle<TOutput>(IHttpResponse response, TOutput serviceOutput)
        {
            var result = new ServiceResponse<TOutput>(response, serviceOutput);

            // The preprocessor runs inside Handle, before the result is returned. Its callbacks
            // therefore fire before a caller's own callback gets the response.
            if (_responsePreprocessor.Handle(result))
                result.Handle(true);

            return result;
        }

        public ServiceResponse Handle(IHttpResponse response)
        {
            var result = new ServiceResponse(response);

            if (_responsePreprocessor.Handle(result))
                result.Handle(true);

            return result;
        }
    }
}
