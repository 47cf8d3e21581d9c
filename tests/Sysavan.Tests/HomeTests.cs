/*
 * Exercises the home screen of a booted client against the in-process server. Most tests call
 * NewGame, then SecondStart, which changes the server's account record and boots again so the
 * client loads it. Other players are server accounts that act through Act's HTTP calls, and
 * changes reach the client through the game hub's pushes. Tests then wait with Until for the
 * header, menus, dialogs, counters and toasts to show them.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.HomePage;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.HomePage.Dialogs.DailyRewardDialog;
using Sysavan.Presentation.HomePage.Home.GameMenu.GameListViews;
using Sysavan.Presentation.Notifications;
using Sysavan.Presentation.WebSocket;
using Microsoft.AspNetCore.SignalR.Client;
using Sysavan.Services;
using UnityEngine;
using Xunit;

namespace Sysavan.Tests
{
    // The home shell, games menu, first-run dialogs, news, the game hub's pushes and the push token.
    [Collection("PersistentDataPath")]
    public class HomeTests
    {
        /// <summary>
        /// Looks up this device's account in the server's state, using the user id held by the
        /// client's account service.
        /// </summary>
        static GameServer.Account Me(Player p) => p.server.state.accounts[p.Service<IAccountService>().userId];

        static string PathOf(Component c) => c.transform.parent ? PathOf(c.transform.parent) + "/" + c.name : c.name;

        /// <summary>
        /// Unlike the group tests' readiness check, this also waits for the header to accept input.
        /// </summary>
        static bool Ready(Player p) => p.AtHome() && p.Until(() => HomePageUI.current && HomePageUI.current.homeUI.gameMenuUI.isOpen
            && HomePageUI.current.bottomNavigation.canvasGroup.blocksRaycasts && HomePageUI.current.header.canvasGroup.blocksRaycasts);

        // The same device starts the game again after the server's record of the account changed.
        static HomePageUI SecondStart(Player p, Action<GameServer.Account> change)
        {
            // The change runs under the state lock before Boot, so the client reads the changed
            // record when it starts again.
            lock (p.server.state) change(Me(p));
            p.Boot();
            Assert.True(Ready(p));
            return HomePageUI.current;
        }

        static T Dialog<T>() where T : DialogBox => DialogBoxManager.current.GetComponentInChildren<T>();

        // Another player acts on the same server through its HTTP API with its own token, as another device would.
        static JObject Act(Player p, GameServer.Account who, string path, object body = null)
        {
            string token;
            lock (p.server.state) token = p.server.state.IssueTokens(who).accessToken;
            using var http = new HttpClient();
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var url = $"{p.server.url}/api/v1/{path}";
            // A null body makes a GET and any other body a JSON POST. The answer is returned with
            // its code unchecked, so callers check it where needed.
            var response = body == null ? http.GetAsync(url).Result
                : http.PostAsync(url, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result;
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        static GameServer.Account Other(Player p)
        {
            lock (p.server.state) return p.server.state.CreateAccount("other-device", false);
        }

        /// <summary>
        /// Marks the tutorial and first game as done and today's reward as taken. The first-run
        /// test, which skips this, meets the inviter code and daily reward dialogs instead.
        /// </summary>
        static void Played(GameServer.Account a)
        {
            a.details.tutorialCompleted = a.details.firstGamePlayed = true;
            a.dailyRewardDate = GameServer.State.Now.Date;
        }

        [Fact]
        public void ShellShowsHeaderSwitchesTabsAndBackKeyClosesDialogThenPageThenAsksToQuit()
        {
            using var p = new Player();
            p.NewGame();
            var home = SecondStart(p, Played);
            var data = p.Service<IAccountService>().data;
            var menu = home.homeUI.gameMenuUI;
            // The header and level text must mirror the account data, and the VIP button starts
            // disabled.
            Assert.Equal((data.coins.ToString(), data.energies.ToString(), data.level.ToString(), false),
                (home.header.coinsButton.amountText.text, home.header.energyButton.amountText.text, menu.userInfoView.levelText.text, home.header.vipButton.isEnabled));

            // Bottom button 0 opens the first page and hides the header; button 2 brings back the
            // home page with its header.
            p.Type("click " + PathOf(home.bottomNavigation.buttons[0]));
            Assert.True(p.Until(() => !home.header.isVisible && home.GetActiveRootPage() == home.pageNavigation.pages[0].GetComponent<Page>()
                && !home.pageNavigation.isInTransition && !home.bottomNavigation.selected.inTransition));
            Assert.DoesNotContain("error", p.Type("click " + PathOf(home.bottomNavigation.buttons[2])));
            Assert.True(p.Until(() => home.header.canvasGroup.blocksRaycasts && home.GetActiveRootPage() == home.homeUI && !home.pageNavigation.isInTransition));

            // The coins balloon is open right after the click, and escape closes it before any
            // page is touched.
            p.Type("click " + PathOf(home.header.coinsButton.button));
            Assert.True(home.header.coinsBalloonBox.opened);
            p.Type("key escape");
            Assert.True(p.Until(() => !home.header.coinsBalloonBox.gameObject.activeSelf));
            p.Type("click " + PathOf(menu.newGameButton));
            Assert.True(menu.selectGameTypeUI.isHead && home.header.backButton.gameObject.activeSelf);
            p.Type("key escape");
            Assert.True(p.Until(() => menu.isHead && !menu.selectGameTypeUI.isOpen));

            // With nothing left to close, escape asks to quit. Answering no keeps quitRequested
            // false; a second escape answered yes sets it.
            p.Type("key escape");
            Assert.True(p.Until(() => p.messageBox && p.messageBox.messageText.text == "میخوای خارج بشی؟"));
            p.Type("click DialogBoxManager/MessageBox/noButton");
            Assert.True(p.Until(() => !p.messageBox));
            Assert.False(EngineHost.quitRequested);
            p.Type("key escape");
            Assert.True(p.Until(() => p.messageBox));
            p.Type("click DialogBoxManager/MessageBox/yesButton");
            Assert.True(p.Until(() => EngineHost.quitRequested));
        }

        [Fact]
        public void EnergiesComeBackWhileThePlayerWaitsUpToTheCapacity()
        {
            using var p = new Player();
            // One minute per energy: with 3 energies and the last received 115 seconds ago, one
            // full minute has passed, so the client shows 4 on boot. The next energy is due after
            // the remaining 5 seconds, well within the 15 given to Until.
            lock (p.server.state) p.server.state.data.settings.minutesToGiveEnergy = 1;
            p.NewGame();
            var home = SecondStart(p, a =>
            {
                Played(a);
                a.details.energies = 3;
                a.details.lastReceivedEnergyDate = GameServer.State.Now.AddSeconds(-115);
            });
            var energies = home.header.energyButton.amountText;
            Assert.Equal("4", energies.text);
            Assert.True(p.Until(() => energies.text == "5", 15));
            var data = p.Service<IAccountService>().data;
            // Waits half a second more, then checks that the count stayed at 5 and that the last
            // received time was just set.
            p.Until(() => false, 0.5);
            Assert.Equal(5, data.energies);
            Assert.True((DateTime.Now - data.lastReceivedEnergyDate).TotalSeconds < 5);
        }

        [Fact]
        public void GamesMenuListsMyTurnTheirTurnAndFinishedGamesClearsFinishedAndOpensAGame()
        {
            using var p = new Player();
            p.NewGame();
            var home = SecondStart(p, Played);
            var menu = home.homeUI.gameMenuUI;
            var other = Other(p);
            p.Type("click " + PathOf(menu.newGameButton));
            // Lets one frame pass so the game type page is open before its button is clicked.
            EngineHost.Frame();
            p.Type("click " + PathOf(menu.selectGameTypeUI.energyRankedMatchButton.button));
            Assert.True(p.Until(() => menu.gameStatusUI.isHead));
            p.Type("key escape");
            Assert.True(p.Until(() => menu.selectGameTypeUI.isHead));
            p.Type("key escape");
            // Backing out from the status page to the menu shows the new ranked game in the
            // player's own turn list.
            Assert.True(p.Until(() => menu.isHead && menu.currentUserTurnGameListView.listView.items.Count == 1));

            // This player asks for a friendly match and the other accepts it through the API. The
            // game then shows in the opponent's turn list with the other's name.
            p.Run(p.Service<IGameHelperService>().RequestFriendlyMatch(other.details.id, r => Assert.True(r.isSucceeded)));
            Assert.Equal(0, (int)Act(p, other, "Games/NewFriendlyMatch", new { requesterId = Me(p).details.id })["code"]);
            var theirTurn = menu.competitorUserTurnGameListView;
            Assert.True(p.Until(() => theirTurn.gameObject.activeSelf && theirTurn.listView.items.Count == 1));
            Assert.Equal(other.details.displayName, theirTurn.content.GetComponentInChildren<GameItemView>().userInfoView.displayNameView.text);

            // With turnMinutes set to 0, the waiting game ends and moves to the finished list, and
            // the opponent's turn list hides.
            lock (p.server.state) p.server.state.data.match.turnMinutes = 0;
            var finished = menu.finishedGameListView;
            Assert.True(p.Until(() => finished.gameObject.activeSelf && finished.listView.items.Count == 1 && !theirTurn.gameObject.activeSelf));
            Assert.Equal("بردی", finished.content.GetComponentInChildren<FinishedGameItemView>().resultText.text);
            // Clearing hides the finished list and leaves only the ranked game in the service.
            p.Type("click " + PathOf(finished.clearButton));
            Assert.False(finished.gameObject.activeSelf);
            Assert.Single(p.Service<IGameHelperService>().games);

            var item = menu.currentUserTurnGameListView.content.GetComponentInChildren<GameItemView>();
            p.Type("click " + PathOf(item.button));
            Assert.True(p.Until(() => menu.gameStatusUI.isHead && menu.gameStatusUI.game.id == p.Service<IGameHelperService>().games[0].id));
        }

        [Fact]
        public void FirstRunInviterCodeDialogGivesRewardOrErrorsThenDailyRewardIsClaimed()
        {
            using var p = new Player();
            var inviter = Other(p);
            // Gets the inviter's code through the API before this device's first game starts.
            var code = (string)Act(p, inviter, "Account/GetInviteCode")["model"]["code"];
            p.NewGame();
            Assert.True(p.Until(() => Dialog<RedeemInviterCodeDialogBox>()));
            var box = Dialog<RedeemInviterCodeDialogBox>();
            string own = null;
            p.Run(p.Service<IAccountService>().GetInviteCode(r => own = r.output.code));
            var field = PathOf(box.inviterCodeInputField);
            // Three refusals in turn: an empty code, an unknown one and this player's own code.
            // Each shows its own message, which is closed before the next attempt.
            foreach (var (typed, message) in new[] { ("", "کد دعوت را وارد کن"), ("WRONG1", "کد دعوت نامعتبره"), (own, "استفاده از این کد دعوت ممکن نیست") })
            {
                p.Type($"type {field} {typed}");
                p.Type("click " + PathOf(box.RedeemButton));
                Assert.True(p.Until(() => p.messageBox && p.messageBox.messageText.text == message));
                p.Type("click DialogBoxManager/MessageBox/okButton");
                Assert.True(p.Until(() => !p.messageBox));
            }

            var data = p.Service<IAccountService>().data;
            // The inviter's code typed in lower case is still accepted, and both sides then hold
            // 250 coins.
            p.Type($"type {field} {code.ToLowerInvariant()}");
            p.Type("click " + PathOf(box.RedeemButton));
            Assert.True(p.Until(() => p.messageBox && p.messageBox.messageText.text == "تبریک! 50 سکه جایزه گرفتی"));
            Assert.Equal((250, 250), (data.coins, inviter.details.coins));
            p.Type("click DialogBoxManager/MessageBox/okButton");
            Assert.True(p.Until(() => !box && Dialog<DailyRewardDialogBox>()));

            var daily = Dialog<DailyRewardDialogBox>();
            Assert.Equal(new[] { "20 سکه", "40 سکه", "2 انرژی", "60 سکه", "80 سکه", "3 انرژی", "150 سکه و 5 انرژی" },
                daily.dailyRewardViews.Select(v => v.rewardText.text));
            Assert.True(daily.dailyRewardViews[0].glowImage.gameObject.activeSelf);
            p.Type("click " + PathOf(daily.claimButton));
            // Claiming the first day adds the 20 shown in the first reward view, so 250 becomes
            // 270 on client and server and the reward date becomes today.
            Assert.True(p.Until(() => !daily && data.coins == 270));
            Assert.Equal((270, GameServer.State.Now.Date), (Me(p).details.coins, Me(p).dailyRewardDate));
            Assert.True(p.Until(() => HomePageUI.current.header.coinsButton.amountText.text == "270"));
        }

        [Fact]
        public void NewsDialogListsTheServersNewsWithBlankImagesAndANewsPushRaisesTheUnreadCount()
        {
            using var p = new Player();
            p.NewGame();
            var menu = SecondStart(p, Played).homeUI.gameMenuUI;
            var data = p.Service<IAccountService>().data;
            // The server starts with two news items, both unseen by this player.
            Assert.Equal(2, menu.newsCounter.intValue);
            p.Type("click " + PathOf(menu.newsButton));
            Assert.True(p.Until(() => Dialog<NewsDialogBox>()));
            var items = Dialog<NewsDialogBox>().Parent.GetComponentsInChildren<NewsItemView>();
            Assert.Equal(new[] { "بازی‌های فکری جدید", "به سیساوان خوش آمدی!" }, items.Select(i => i.Title.text));
            // Waits until every item's image has a texture and its progress bar is off.
            Assert.True(p.Until(() => items.All(i => i.Texture.texture && !i.ProgressBar.activated)));
            Assert.Equal(0, data.notSeenNewsCount);
            p.Type("key escape");
            Assert.True(p.Until(() => !Dialog<NewsDialogBox>() && menu.newsCounter.intValue == 0));

            // Adding news on the server reaches the client and sets its unseen count to 1.
            lock (p.server.state) p.server.state.AddNews("مسابقه هفته", "جایزه ویژه");
            Assert.True(p.Until(() => data.notSeenNewsCount == 1));
        }

        [Fact]
        public void GameHubConnectsAndItsPushesUpdateHeaderReportsCounterAndShowToasts()
        {
            using var p = new Player();
            p.NewGame();
            var home = SecondStart(p, Played);
            Assert.True(p.Until(() => p.Service<IGameHub>().connection.State == HubConnectionState.Connected));
            var other = Other(p);

            string code = null;
            p.Run(p.Service<IAccountService>().GetInviteCode(r => code = r.output.code));
            // The other account redeems this player's code, and the reward reaches the header
            // through a push with no reload.
            Act(p, other, "Account/RedeemInviterCode", new { code });
            Assert.True(p.Until(() => home.header.coinsButton.amountText.text == "250"));

            // A reply to this player's bug report raises the unread counter on bottom button 4.
            lock (p.server.state) p.server.state.ReplyToReport(p.server.state.AddReport(Me(p).details.id, ReportType.Bug, "خطا").id, "درست شد");
            Assert.True(p.Until(() => home.bottomNavigation.buttons[4].unreadCounter.intValue == 1));

            GameServer.Group group;
            lock (p.server.state) group = p.server.state.CreateGroup(other, 1, "گروه", "", GroupJoiningState.RequestOnly, 0, 0, null);
            p.Run(p.Service<IGroupService>().RequestJoining(group.id, "سلام", r => Assert.True(r.isSucceeded)));
            // The other account leads a request-only group and accepts this player's request,
            // whose event is the group's last; a toast notification must then appear.
            Act(p, other, "Groups/SetJoiningResult", new { accepted = true, groupChatId = group.events.Last().id });
            Assert.True(p.Until(() => NotificationManager.current.canvas.GetComponentsInChildren<Notification>()
                .Any(n => n.text.text == "درخواست عضویتت در گروه پذیرفته شد")));
        }

        [Fact]
        public void WhenTheServerComesBackTheGameHubReconnectsAndTheHomeReloadsItsGameData()
        {
            using var p = new Player();
            p.NewGame();
            var home = SecondStart(p, Played);
            var hub = p.Service<IGameHub>();
            Assert.True(p.Until(() => hub.connection.State == HubConnectionState.Connected));
            var me = Me(p);
            // Stopping the server drops the hub connection. The coins are changed while the server
            // is down, and it is started again on the same state.
            p.server.Dispose();
            Assert.True(p.Until(() => hub.connection.State != HubConnectionState.Connected));
            me.details.coins = 999;
            p.StartServer(p.server.state);
            // Once the hub reconnects, the home page reloads its data and shows the 999 coins.
            Assert.True(p.Until(() => home.header.coinsButton.amountText.text == "999" && hub.connection.State == HubConnectionState.Connected));
        }

        [Fact]
        public void PushTokenFromFirebaseIsSentWithSetNotificationToken()
        {
            using var p = new Player();
            p.NewGame();
            // Waits until the server holds a non-empty notification token for this account, then
            // checks that the console logged that same token.
            Assert.True(p.Until(() => { lock (p.server.state) return Me(p).details.notificationToken?.Length > 0; }));
            Assert.Contains("Token Received " + Me(p).details.notificationToken, p.console.ToString());
        }
    }
}
