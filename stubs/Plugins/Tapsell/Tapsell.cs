// Stand-in for the Tapsell ad SDK: an ad requested after Initialize is found and shown to its end, in the player loop.
using System;
using System.Threading.Tasks;

namespace TapsellSDK
{
    public class TapsellAd
    {
        public string adId;
        public string zoneId;
    }

    public class TapsellError
    {
        public int code;
        public string message;
    }

    public class TapsellAdFinishedResult
    {
        public bool completed;
        public bool rewarded;
    }

    public static class Tapsell
    {
        const int AdMilliseconds = 500;
        static string _appKey;

        public static void Initialize(string appKey)
        {
            _appKey = appKey ?? "";
            UnityEngine.Debug.Log("Tapsell: initialized");
        }

        public static async void RequestAd(string zoneId, Action<TapsellAd> onAdAvailable, Action<TapsellError> onError)
        {
            await Task.Yield();
            if (_appKey == null)
                onError(new TapsellError {code = 1, message = "Tapsell is not initialized"});
            else
                onAdAvailable(new TapsellAd {adId = Guid.NewGuid().ToString("N"), zoneId = zoneId});
        }

        public static async void ShowAd(TapsellAd ad, Action<TapsellAdFinishedResult> onFinished)
        {
            UnityEngine.Debug.Log($"Tapsell: showing ad {ad.adId} in zone {ad.zoneId}");
            await Task.Delay(AdMilliseconds);
            // Every ad here ends as completed and rewarded after a fixed half second, while a real
            // Tapsell ad's result depends on whether the viewer watches it to the end.
            onFinished(new TapsellAdFinishedResult {completed = true, rewarded = true});
        }
    }
}
