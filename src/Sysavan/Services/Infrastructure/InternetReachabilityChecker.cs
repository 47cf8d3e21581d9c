/*
 * Reports no internet only when Unity's reachability is NotReachable. Every other reachability
 * value counts as reachable.
 */
using UnityEngine;

namespace Sysavan.Services.Infrastructure
{
    public class InternetReachabilityChecker
    {
        public bool IsNotReachable() => Application.internetReachability == NetworkReachability.NotReachable;
    }
}
