/*
 * Declares a hook that modifies a given UnityWebRequest in place.
 */
using UnityEngine.Networking;

namespace Sysavan.WebApi.Infrastructure
{
    public interface IHttpPreprocessor
    {
        void Set(UnityWebRequest request);
    }
}
