/*
 * Drives the app's start path end to end through a Player harness. Each test boots the app and
 * steers it with typed "click", "type" and "show" commands on scene-object paths. It polls with
 * Until, then checks the active scene index, the message box and the server's state. Several tests
 * stop and restart the server but keep its State object, so accounts, tokens and recorded replies
 * survive the outage. EngineHost is static and shared, which is why the class joins the
 * PersistentDataPath collection.
 */
using System;
using System.Linq;
using Sysavan.Presentation.Account;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.WebApi.Infrastructure;
using UnityEngine;
using Xunit;

namespace Sysavan.Tests
{
    // The start path (scenes 0, 1 and 2 of the example host) on the server stand-in.
    [Collection("PersistentDataPath")]
    public class StartTests
    {
        /// <summary>
        /// Prefix of the login dialog's children; joined with a child name it forms a click or type
        /// path, such as LoginBox + "loginButton".
        /// </summary>
        const string LoginBox = "DialogBoxManager/LoginBox/";

        [Fact]
        public void NewDeviceHasNoGuestsAndNewGameLogsInThenLoadsGameDataAndHome()
        {
            // A fresh Player has no stored guest accounts, so the guest list panel at the login
            // stays hidden.
            using var p = new Player();
            p.Boot();
            Assert.True(p.AtLogin());
            Assert.False(p.accountUI.guestAccountListViewPanel.activeSelf);
            p.Type("click AccountUI/registerAsGuestButton");
            Assert.True(p.AtHome());
            // Single fails unless registering made exactly one account on the server, and that
            // account's id must be the one the client now holds.
            Assert.Equal(p.server.state.accounts.Keys.Single(), p.Service<IAccountService>().data.id);
            // A shop and a non-empty level list show that game data was loaded on the way home.
            Assert.NotNull(p.Service<IShopsService>().shop);
            Assert.NotEmpty(p.Service<ILevelsService>().levels);
        }

        [Fact]
        public void SecondStartGoesHomeRefreshingExpiringTokensAndAnUnknownRefreshTokenLeadsToLogin()
        {
            using var p = new Player();
            // NewGame leaves an account with stored tokens, so the next Boot skips the login: the
            // wait for any scene past 0 lands on 2 rather than 1.
            p.NewGame();
            p.Boot();
            Assert.True(p.Until(() => EngineHost.activeSceneIndex > 0));
            Assert.Equal(2, EngineHost.activeSceneIndex);

            var tokens = p.Service<IUserTokenService>();
            var (access, refresh) = (tokens.tokens.accessToken, tokens.tokens.refreshToken);
            // The same tokens are stored again, issued now with a lifetime of 60, so the next
            // start finds them expiring and refreshes them.
            tokens.Set(access, refresh, ServerTime.now, 60);
            p.Boot();
            Assert.True(p.AtHome());
            // The refresh issued a new refresh token, and the server dropped the old one, so it
            // cannot be used a second time.
            Assert.NotEqual(refresh, p.Service<IUserTokenService>().tokens.refreshToken);
            Assert.False(p.server.state.refreshTokens.ContainsKey(refresh));

            // The service is looked up again after Boot rather than reusing the earlier reference.
            tokens = p.Service<IUserTokenService>();
            // A refresh token the server never issued makes the refresh fail, which sends the
            // start to the login.
            tokens.Set(tokens.tokens.accessToken, "unknown", ServerTime.now, 60);
            p.Boot();
            Assert.True(p.AtLogin());
        }

        [Fact]
        public void GuestMadeOnThisDeviceIsListedAndChoosingItLogsInByDevice()
        {
            using var p = new Player();
            p.NewGame();
            var userId = p.Service<IAccountService>().data.id;
            // Deleting PlayerPrefs drops the stored tokens, so the boot stops at the login. The
            // guest made here is still listed, so that list is not kept in PlayerPrefs.
            PlayerPrefs.DeleteAll();
            p.Boot();
            Assert.True(p.AtLogin());
            var item = p.accountUI.guestAccountListViewContainer.GetComponentInChildren<AccountItemView>();
            // "show" returns a dump of the panel whose text attributes include the guest's user
            // id.
            Assert.Contains($"text=\"{userId}\"", p.Type("show AccountUI/guestAccountListViewPanel"));
            // The click handler is invoked directly on the list item found above rather than
            // through a typed click.
            item.button.onClick.Invoke();
            Assert.True(p.AtHome());
            Assert.Equal(userId, p.Service<IAccountService>().data.id);
        }

        [Fact]
        public void EmailLoginChecksTheInputAndThePasswordAndForgotPasswordSendsTheLink()
        {
            using var p = new Player();
            // The account is made under another device id, so it is missing from this device's
            // guest list and can be reached only by email. The tuple turns it into a registered
            // account with an email and a password.
            var account = p.server.state.CreateAccount("another-device", false);
            (account.details.email, account.details.isGuest, account.password) = ("sara@example.com", false, "secret7");
            p.Boot();
            Assert.True(p.AtLogin());
            p.Type("click AccountUI/loginAsRegisteredUserButton");

            // Returns null when neither a message box nor a scene change appears within Until's
            // wait. It returns an empty string when the login scene was left without a box, and
            // otherwise the box's text after dismissing it.
            string Submit(string email, string password)
            {
                p.Type($"type {LoginBox}loginEmailInputField {email}");
                p.Type($"type {LoginBox}passwordInputField {password}");
                p.Type($"click {LoginBox}loginButton");
                if (!p.Until(() => p.messageBox || EngineHost.activeSceneIndex != 1)) return null;
                if (!p.messageBox) return "";
                var text = p.messageBox.messageText.text;
                Dismiss();
                return text;
            }

            // Waits for the box to close so the next Submit cannot read a stale one.
            void Dismiss()
            {
                p.Type("click DialogBoxManager/MessageBox/okButton");
                p.Until(() => !p.messageBox);
            }

            // Three rejections in turn, each with its own message: an empty email, an email
            // without a domain suffix, and the right email with a wrong password.
            Assert.Equal("لطفا ایمیلت رو وارد کن", Submit("", "secret7"));
            Assert.Equal("ایمیلت رو درست وارد کن", Submit("sara@example", "secret7"));
            Assert.Equal("نام کاربری یا کلمه عبور معتبر نیست", Submit("sara@example.com", "wrong-password"));

            // With the server down the login offers a retry; the progress box that the retry opens closes with the answer.
            var state = p.server.state;
            // The State is kept before disposing so the restarted server still knows the account.
            p.server.Dispose();
            // The fields still hold the wrong password from the last Submit, so after the retry
            // the server answers with the same rejection as before.
            p.Type($"click {LoginBox}loginButton");
            Assert.True(p.Until(() => p.messageBox));
            // The server is restarted before Yes is clicked, so the retry reaches a live server.
            p.StartServer(state);
            p.Type("click DialogBoxManager/MessageBox/yesButton");
            Assert.True(p.Until(() => p.messageBox && p.messageBox.messageText.text == "نام کاربری یا کلمه عبور معتبر نیست"));
            Dismiss();
            Assert.True(p.AtLogin());

            p.Type($"click {LoginBox}forgotPasswordButton");
            p.Type($"click {LoginBox}recoverButton");
            Assert.True(p.Until(() => p.messageBox));
            Assert.StartsWith("لینک بازیابی کلمه عبور به ایمیلت ارسال شد", p.messageBox.messageText.text);
            // The server writes the recovery link to the console, which the test reads back for
            // the account's id.
            Assert.Contains($"password recovery link for user {account.details.id}", p.console.ToString());
            Dismiss();
            p.Type($"click {LoginBox}cancelRecoverButton");

            // An empty result means the login scene was left with no message, that is, the login
            // succeeded.
            Assert.Equal("", Submit("sara@example.com", "secret7"));
            Assert.True(p.AtHome());
            Assert.Equal(account.details.id, p.Service<IAccountService>().data.id);
        }

        [Fact]
        public void ServerVersionsAboveTheGamesShowTheForcedOrTheOptionalUpdate()
        {
            using var p = new Player();
            // The startup object belongs to the server's data, so changing it changes what the
            // next Boot receives.
            var startup = p.server.state.data.startup;
            // A minimum version above the game's forces the update; Cancel in that box requests
            // quit.
            startup.minVersion = "1.2.0";
            p.Boot();
            Assert.True(p.Until(() => p.messageBox));
            Assert.Equal("بروزرسانی اجباری", p.messageBox.title);
            p.Type("click DialogBoxManager/MessageBox/cancelButton");
            Assert.True(p.Until(() => EngineHost.quitRequested));

            (startup.minVersion, startup.targetVersion) = ("1.0.0", "1.2.0");
            p.Boot();
            Assert.True(p.Until(() => p.messageBox));
            Assert.Equal("بروزرسانی", p.messageBox.title);
            p.Type("click DialogBoxManager/MessageBox/noButton");
            Assert.True(p.AtLogin());
        }

        [Fact]
        public void UnreachableServerShowsRetryOrQuitAndRetryGoesOnOnceTheServerIsUp()
        {
            // No server runs, so the start shows a box with both Yes (retry) and No (quit)
            // visible.
            using var p = new Player(withServer: false);
            p.Boot();
            Assert.True(p.Until(() => p.messageBox));
            Assert.True(p.messageBox.yesButton.gameObject.activeSelf && p.messageBox.noButton.gameObject.activeSelf);
            // StartServer without a State starts a fresh server; Yes then retries and the start
            // reaches the login.
            p.StartServer();
            p.Type("click DialogBoxManager/MessageBox/yesButton");
            Assert.True(p.AtLogin());
        }

        [Fact]
        public void RequestKeptPendingAfterAFailedSendIsSentAgainAtTheNextStart()
        {
            using var p = new Player();
            p.NewGame();
            var state = p.server.state;
            // The home sends the push token as a pending request of its own: the server goes down once it has it.
            Assert.True(p.Until(() => p.Service<IPendingRequestService>().pendingRequest == null
                && state.accounts.Values.Single().details.notificationToken != null));
            p.server.Dispose();
            ServiceResponse response = null;
            // Run drives the call to its end; with the server down the response is a network error
            // and the request stays pending with its URL.
            p.Run(p.Service<IAccountService>().ChangeDisplayName("سارا", r => response = r));
            Assert.True(response.isNetworkError);
            var pending = p.Service<IPendingRequestService>().pendingRequest;
            Assert.EndsWith("Account/ChangeDisplayName", pending.url);

            p.StartServer(state);
            // The next start sends the pending request again. It is cleared, the server records a
            // reply under the request's id, and the new display name is applied.
            p.Boot();
            Assert.True(p.AtHome());
            Assert.Null(p.Service<IPendingRequestService>().pendingRequest);
            Assert.True(p.server.state.replies.ContainsKey(pending.id));
            Assert.Equal("سارا", p.server.state.accounts.Values.Single().details.displayName);
        }

        [Fact]
        public void DebugConsoleCommandsPrintAndAct()
        {
            using var p = new Player();
            p.Boot();
            Assert.True(p.AtLogin());
            // Prefix for typing a command into the debug console's input field; each command
            // follows it.
            const string console = "type DebugLogManager(Clone)/commandInputField ";
            p.Type(console + "appinfo");
            p.Type(console + "svrip 127.0.0.1:1");
            p.Type(console + "psvrip");
            var printed = p.console.ToString();
            Assert.Contains("Packagename: 'com.jaltelio.sysavan'", printed);
            Assert.Contains($"persistentDataPath: '{p.data}'", printed);
            Assert.Contains("Server IP: http://127.0.0.1:1", printed);
            Assert.Equal("http://127.0.0.1:1", p.Service<ServerSettings>().hostAddress);
        }

        /// <summary>
        /// Throws from its first Update. Disabling itself first keeps Update from running again, so
        /// exactly one exception is raised.
        /// </summary>
        class Faulty : MonoBehaviour
        {
            void Update()
            {
                enabled = false;
                throw new InvalidOperationException("a fault");
            }
        }

        [Fact]
        public void UnhandledExceptionIsSentToTheServerAndTheErrorBoxQuits()
        {
            using var p = new Player();
            p.Boot();
            Assert.True(p.AtLogin());
            // Adding the component to a new object starts its Update running.
            new GameObject("faulty").AddComponent<Faulty>();
            Assert.True(p.Until(() => p.messageBox));
            Assert.Equal("متاسفانه خطایی رخ داده", p.messageBox.messageText.text);
            // Single fails unless exactly one error reached the server; its message is the
            // exception type and text joined by a colon.
            var error = p.server.state.errors.Single();
            Assert.Equal("InvalidOperationException: a fault", error.message);
            // OK in the error box requests quit.
            p.Type("click DialogBoxManager/MessageBox/okButton");
            Assert.True(p.Until(() => EngineHost.quitRequested));
        }
    }
}
