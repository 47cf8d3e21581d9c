/*
 * JSON envelope: each response carries a code and a message, and the generic form adds a typed
 * model.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.WebApi.Infrastructure
{
    public class Result : IResult
    {
        public ApiResultCode code { get; set; }
        public string message { get; set; }
    }

    public class Result<TPayload> : Result
    {
        public TPayload model { get; set; }
    }
}
