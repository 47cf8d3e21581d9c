/*
 * Wraps the ad SDK: Initialize passes appKey to it, and RequestAndShowAd requests an ad for a zone
 * and shows it as soon as it loads. A busy flag allows one request-and-show at a time. OnShowed or
 * OnError clears the flag, and subclasses override these to react to the result.
 */
using TapsellSDK;
using UnityEngine;

namespace Sysavan.Core.Ads
{
    public class AdShowResult
    {
        public string adId;
        public string zoneId;
        public bool completed;
        public bool rewarded;
    }

    public class TapsellAds : MonoBehaviour
    {
        public string appKey;

        public bool isRequestingAndShowingAd { get; private set; }

        public void Initialize()
        {
            Tapsell.Initialize(appKey);
        }

        public virtual void RequestAndShowAd(string zoneId = null)
        {
            // A call while a previous one is still pending returns silently; a null zoneId goes to
            // the SDK unchanged.
            if (isRequestingAndShowingAd)
                return;
            isRequestingAndShowingAd = true;
            Tapsell.RequestAd(zoneId,
                ad => Tapsell.ShowAd(ad, result => OnShowed(new AdShowResult
                    {adId = ad.adId, zoneId = ad.zoneId, completed = result.completed, rewarded = result.rewarded})),
                error => OnError(error.code, zoneId, error.message));
        }

        /// <summary>
        /// Overrides must call base, otherwise the busy flag stays set and every later request is
        /// ignored.
        /// </summary>
        protected virtual void OnError(int code, string zoneId, string message)
        {
            isRequestingAndShowingAd = false;
        }

        protected virtual void OnShowed(AdShowResult result)
        {
            isRequestingAndShowingAd = false;
        }
    }
}
