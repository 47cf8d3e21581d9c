/*
 * Access token with its expire value and a refresh token.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.WebApi.Models.Account
{
    public class LoginApiOutput
    {
        public string accessToken { get; set; }
        public int expire { get; set; }
        public string refreshToken { get; set; }
    }
}
