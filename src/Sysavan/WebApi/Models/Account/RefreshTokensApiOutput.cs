/*
 * Access token, its expire value and a refresh token, in the same shape as the login output.
 */
namespace Sysavan.WebApi.Models.Account
{
    public class RefreshTokensApiOutput
    {
        public string accessToken { get; set; }
        public int expire { get; set; }
        public string refreshToken { get; set; }
    }
}
