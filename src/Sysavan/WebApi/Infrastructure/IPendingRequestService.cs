/*
 * Declares a holder for one outstanding request: Store saves it, Restore rebuilds it for another
 * send, and the delete calls discard it.
 */
using Sysavan.Domain.PendingRequests;
using UnityEngine.Networking;

namespace Sysavan.WebApi.Infrastructure
{
    public interface IPendingRequestService
    {
        PendingRequest pendingRequest { get; }

        void Delete();
        bool DeleteIfRequestSucceeded(UnityWebRequest request);
        void ClearCache();
        UnityWebRequest Restore();
        void Store(UnityWebRequest request);
    }
}
