/*
 * Turns an HTTP response into a ServiceResponse, with a generic overload that also carries a typed
 * output.
 */
using Sysavan.WebApi.Infrastructure;

namespace Sysavan.Services.Infrastructure
{
    public interface IServiceResponseHandler
    {
        ServiceResponse<TOutput> Handle<TOutput>(IHttpResponse response, TOutput serviceOutput);

        ServiceResponse Handle(IHttpResponse response);
    }
}
