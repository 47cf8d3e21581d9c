/*
 * Holds OAuth tokens; Set takes both token strings, a current time and an expiry duration.
 */
using System;
using Sysavan.Domain;

namespace Sysavan.Services
{
    public interface IUserTokenService
    {
        OAuthTokens tokens { get; set; }
        void InvalidateAccessToken();
        void Set(string accessToken, string refreshToken, DateTime currentTime, int expireDuration);
    }
}
