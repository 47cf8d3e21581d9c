/*
 * Access and refresh token pair with an absolute expiry, computed as a given time plus a duration
 * in seconds.
 */
using System;
using Sysavan.Domain.Enums;

namespace Sysavan.Domain
{
    public class OAuthTokens: Entity
    {
        public string accessToken { get; set; }

        public DateTime expireTime { get; set; }
        public string refreshToken { get; set; }

        public OAuthTokens(string accessToken, string refreshToken, DateTime currentTime, int expireDuration)
        {
            this.accessToken = accessToken;
            expireTime = currentTime.AddSeconds(expireDuration);
            this.refreshToken = refreshToken;
        }

        /// <summary>
        /// Leaves expireTime at DateTime.MinValue, so Expired reports true for ordinary times.
        /// </summary>
        public OAuthTokens() { }

        public bool Expired(DateTime currentTime, int expireThreshold = 0)
        {
            // The threshold moves the check earlier: with expiry at 12:00:00 and a threshold of
            // 60, it reports expired from 11:59:00.
            return currentTime.AddSeconds(expireThreshold) >= expireTime;
        }

        public void Set(string accessToken, string refreshToken, DateTime currentTime, int expireDuration)
        {
            this.accessToken = accessToken;
            expireTime = currentTime.AddSeconds(expireDuration);
            this.refreshToken = refreshToken;
        }
    }
}
