// Stand-in for the Tapsell ad SDK behind the project's missing wrapper (Sysavan.Core.Ads): a requested ad is shown to its end after a short delay in the player loop.
using System;
using System.Collections;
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
        const float AdDuration = 0.5f;

        bool _initialized;
        public bool isRequestingAndShowingAd { get; private set; }

        public void Initialize()
        {
            _initialized = true;
            Debug.Log("Tapsell: initialized");
        }

        public virtual void RequestAndShowAd(string zoneId = null)
        {
            if (!_initialized) { OnError(1, zoneId, "Tapsell is not initialized"); return; }
            if (isRequestingAndShowingAd) return;
            isRequestingAndShowingAd = true;
            StartCoroutine(ShowAd(zoneId));
        }

        IEnumerator ShowAd(string zoneId)
        {
            yield return new WaitForSeconds(AdDuration);
            OnShowed(new AdShowResult { adId = Guid.NewGuid().ToString("N"), zoneId = zoneId, completed = true, rewarded = true });
        }

        protected virtual void OnError(int code, string zoneId, string message)
        {
            isRequestingAndShowingAd = false;
            Debug.LogWarning($"Tapsell: error {code} in zone {zoneId}: {message}");
        }

        protected virtual void OnShowed(AdShowResult result)
        {
            isRequestingAndShowingAd = false;
            Debug.Log($"Tapsell: ad {result.adId} shown in zone {result.zoneId} (completed: {result.completed}, rewarded: {result.rewarded})");
        }
    }
}
