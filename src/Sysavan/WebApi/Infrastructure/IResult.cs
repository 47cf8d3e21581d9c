/*
 * Declares an API result as a result code with its message.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.WebApi.Infrastructure
{
    public interface IResult
    {
        ApiResultCode code { get; }
        string message { get; }
    }
}
