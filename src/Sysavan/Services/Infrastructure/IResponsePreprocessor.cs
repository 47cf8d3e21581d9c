/*
 * Inspects a service response before normal handling and reports a bool from Handle.
 */
namespace Sysavan.Services.Infrastructure
{
    public interface IResponsePreprocessor
    {
        bool Handle(ServiceResponse serviceResponse);
    }
}
