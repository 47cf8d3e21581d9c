/*
 * Check returns a nullable GenuineError synchronously. The two iterator calls report a
 * GenuineServiceOutput through a callback, and SubmitGenuineError takes a caller-given device id.
 */
using Sysavan.Domain.Genuines;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Genuines;
using System;
using System.Collections;

namespace Sysavan.Services
{
    public interface IGenuineService
    {
        GenuineError? Check();
        IEnumerator CheckThenSubmitGenuineError(Action<ServiceResponse<GenuineServiceOutput>> callback);
        IEnumerator SubmitGenuineError(string deviceId, GenuineError error, Action<ServiceResponse<GenuineServiceOutput>> callback);
    }
}
