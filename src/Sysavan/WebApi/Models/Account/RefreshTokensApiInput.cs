/*
 * Refresh token sent with the platform number and platform version string.
 */
namespace Sysavan.WebApi.Models.Account
{
    public class RefreshTokensApiInput
    {
        public int platform { get; set; }
        public string platformVersion { get; set; }
        public string refreshToken { get; set; }

    }
}
