/*
 * A guest on the in-process server drives the account and startup services through each way a
 * ServiceResponse can end. The cases are success, an API result code, an HTTP error, a network
 * error, and a 401. Changing ServerSettings.hostAddress between calls picks the case.
 */
using System.Linq;
using Sysavan.Domain;
using Sysavan.Domain.Enums;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Account;
using Sysavan.Services.Models.Startup.GameData;
using Sysavan.WebApi.Infrastructure;
using Xunit;

namespace Sysavan.Tests
{
    // How the game's services read the server stand-in's answers.
    [Collection("PersistentDataPath")]
    public class ResponseRulesTests
    {
        [Fact]
        public void EnvelopeApiCodeHttpErrorNetworkErrorAndUnauthorized()
        {
            using var p = new Player();
            p.NewGame();
            var account = p.Service<IAccountService>();
            var settings = p.Service<ServerSettings>();
            var host = settings.hostAddress;

            ServiceResponse<AccountsByDeviceIdServiceOutput[]> guests = null;
            p.Run(account.GetAccountsByDeviceId(r => guests = r));
            Assert.True(guests.isSucceeded);
            Assert.Equal(account.data.id, guests.output.Single().userId);

            ServiceResponse<OAuthTokens> login = null;
            p.Run(account.Login(account.data.id, "wrong-password", r => login = r));
            // A wrong password is a service error that carries an ApiResultCode rather than an
            // HTTP failure.
            Assert.True(login.isServiceError && !login.isSucceeded);
            Assert.Equal(ApiResultCode.InvalidPassword, login.resultCode);

            // An extra path on the host reaches no route, so the call ends as an HTTP 404.
            settings.hostAddress = host + "/elsewhere";
            p.Run(account.GetAccountsByDeviceId(r => guests = r));
            Assert.True(guests.isHttpError && !guests.isSucceeded);
            Assert.Equal(404, guests.httpStatusCode);

            // Nothing listens on loopback port 1, so the call fails before any HTTP status exists.
            settings.hostAddress = "http://127.0.0.1:1";
            p.Run(account.GetAccountsByDeviceId(r => guests = r));
            Assert.True(guests.isNetworkError && !guests.isSucceeded);

            settings.hostAddress = host;
            // Clearing the server's tokens makes the client's stored access token unknown, so the
            // next authorized call gets 401.
            p.server.state.accessTokens.Clear();
            ServiceResponse<GameServiceModel[]> gameData = null;
            p.Run(p.Service<IStartupHelperService>().GetGameData(true, r => gameData = r));
            Assert.True(gameData.isHandled);
            Assert.Equal(401, gameData.httpStatusCode);
            // The handled 401 also clears the client's access token.
            Assert.Null(p.Service<IUserTokenService>().tokens.accessToken);
        }
    }
}
