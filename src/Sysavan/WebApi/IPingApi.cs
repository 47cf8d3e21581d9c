/*
 * Declares a reachability check whose callback receives only a bool, not an HttpResponse.
 */
using System.Collections;

namespace Sysavan.WebApi
{
    public interface IPingApi
    {
        IEnumerator Echo(System.Action<bool> echoReplied);
    }
}
