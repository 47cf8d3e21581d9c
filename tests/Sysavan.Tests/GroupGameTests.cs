/*
 * Drives the group-game pages end to end. Each test writes groups straight into the server's state
 * under a lock on that state, boots the client, and walks it to the group game page. It then mixes
 * taps on this device with HTTP calls made as other accounts, and checks both the widgets and the
 * server records. The server state is shared with the running server, so each read or write of it
 * here is taken under `lock` on the state object. Objects pulled out of it, such as a group or a
 * game, stay live and are read again under the lock later.
 */
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Sysavan.Domain.Enums;
using Microsoft.AspNetCore.SignalR.Client;
using Sysavan.Presentation.HomePage;
using Sysavan.Presentation.HomePage.Groups.Games;
using Sysavan.Presentation.HomePage.Groups.Games.Active;
using Sysavan.Presentation.HomePage.Groups.Games.Search;
using Sysavan.Presentation.HomePage.Groups.Games.SelectUsers;
using Sysavan.Presentation.HomePage.Groups.Games.Status;
using Sysavan.Core.Attributes;
using Sysavan.Presentation.WebSocket;
using Sysavan.Services;
using UnityEngine;
using Xunit;

namespace Sysavan.Tests
{
    // Group games: this device leads group A; the other players (a mate, group B's leader) act on the server stand-in.
    [Collection("PersistentDataPath")]
    public class GroupGameTests
    {
        /// <summary>
        /// Every page of the group game is instantiated as a clone under the content panel, so the
        /// click paths into a page are built from `Content`.
        /// </summary>
        const string UI = "HomePageUI/groupContainerUI/groupGameUI", Content = UI + "/contentPanel";

        static GroupGameUI ui => GroupGameUI.instance;
        /// <summary>
        /// Returns the first `T` under the content panel, or null while the group game page does
        /// not exist yet. That is why it works as a poll inside `Until` to tell which page is
        /// showing.
        /// </summary>
        static T Shown<T>() where T : Component => ui ? ui.contentPanel.GetComponentInChildren<T>() : null;

        // Me at home leading group A (with a mate if asked), and group B's leader; four-choice categories only.
        static (long me, long mate, long rival) Groups(Player p, bool withMate, System.Action<GameServer.State, GameServer.Group, GameServer.Group> before = null)
        {
            // This same object is the lock target for every state edit below.
            var s = p.server.state;
            p.NewGame();
            // The user id is read right after `NewGame`, so the edits below apply to this device's
            // account.
            long me = p.Service<IAccountService>().userId, mate = 0, rival;
            lock (s)
            {
                // Drops every category numbered above 16 so only four-choice questions can be
                // dealt. `ToList` copies the keys first, because removing from a dictionary while
                // enumerating its `Keys` throws.
                foreach (var category in s.data.questions.Keys.Where(c => (int) c > 16).ToList())
                    s.data.questions.Remove(category);
                var account = s.accounts[me];
                // Marking the tutorial and first game as done, and today's reward as taken, lets
                // boot land on the home page without those flows in the way.
                account.details.tutorialCompleted = account.details.firstGamePlayed = true;
                account.dailyRewardDate = GameServer.State.Now.Date;
                var a = s.CreateGroup(account, 1, "گروه الف", "", GroupJoiningState.Open, 0, 0, null);
                if (withMate)
                    s.AddGroupMember(a, mate = s.CreateAccount("mate", false).details.id, GroupRole.Member);
                var b = s.CreateGroup(s.CreateAccount("rival", false), 2, "گروه ب", "", GroupJoiningState.Open, 0, 0, null);
                // The rival account is group B's only member, so `members[0]` is its leader.
                rival = b.members[0].id;
                // The hook runs inside the lock and before `Boot`, so the client sees the altered
                // state on its first load.
                before?.Invoke(s, a, b);
            }
            p.Boot();
            Assert.True(p.AtHome() && p.Until(() => HomePageUI.current && HomePageUI.current.homeUI.gameMenuUI.isOpen));
            Press(p, "HomePageUI/bottomNavigation/group");
            // Waits for the SignalR hub as well as the page, since later steps expect changes made
            // by other players to reach this screen live over that connection.
            Assert.True(p.Until(() => HomePageUI.current.groupContainerUI.groupUI.isOpen
                && p.Service<IGroupHub>().connection.State == HubConnectionState.Connected));
            Press(p, "HomePageUI/groupContainerUI/groupUI/groupGameButton");
            // Throws with the console text instead of failing a plain assert, so a stuck page can
            // be diagnosed.
            if (!p.Until(() => Shown<GroupGameSelectUsersUI>())) throw new System.Exception(p.console.ToString());
            return (me, mate, rival);
        }

        // A tap once the thing is there and not covered (a page sliding in, a closing dialog).
        static void Press(Player p, string path) { if (!p.Until(() => !p.Type("click " + path).Contains("error"))) throw new System.Exception(p.Type("click " + path) + p.Type("scene")); }

        /// <summary>
        /// Unlike `Press`, the click must succeed at once. The never-true condition then lets 0.3
        /// of waiting pass so the page can react before the next step.
        /// </summary>
        static void Tap(Player p, string path)
        {
            Assert.DoesNotContain("error", p.Type("click " + path));
            p.Until(() => false, 0.3);
        }

        // Another player's call to the server stand-in, with its own token.
        static string As(Player p, long userId, string path, object body)
        {
            string token;
            // The token is issued for the other account under the lock, so the server treats the
            // call as coming from that user and not from this device.
            lock (p.server.state) token = p.server.state.IssueTokens(p.server.state.accounts[userId]).accessToken;
            using var http = new HttpClient();
            http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            var url = $"http://127.0.0.1:{p.port}/api/v1/{path}";
            // Sends a GET when `body` is null and a JSON POST otherwise, blocking on `.Result`.
            // The raw response text is returned, and callers look in it for fragments such as
            // `"code":0`.
            return (body == null ? http.GetAsync(url) : http.PostAsync(url, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")))
                .Result.Content.ReadAsStringAsync().Result;
        }

        static GameServer.Group GroupOf(Player p, long userId)
        {
            // The group returned is the live server object, so later checks lock the state again
            // before reading it.
            lock (p.server.state) return p.server.state.GroupOfUser(userId);
        }

        [Fact]
        public void MembersMarkReady_TheLeaderSearchesWithTheChosenPlayersAndStops_AMateStartingReachesTheScreenLive()
        {
            using var p = new Player();
            var (me, mate, _) = Groups(p, true);
            var a = GroupOf(p, me);
            // With a mate, both members start selected: 2 = me + mate.
            Assert.Equal("تعداد کاربرهای انتخاب شده: 2", Shown<GroupGameSelectUsersUI>().selectedUserCounterText.text);

            // The volunteer switch clears my `ready` flag on the server. After that, exactly one
            // member row, mine, is neither volunteer nor selected.
            Tap(p, UI + "/volunteerSwitch/button");
            Assert.True(p.Until(() => { lock (p.server.state) return !a.Member(me).ready; }));
            Assert.Single(Shown<GroupGameSelectUsersUI>().GetComponentsInChildren<GroupGameSelectMemberItemView>(), v => !v.isVolunteer && !v.selected);

            // Starting now searches with only the selected players. The server's group reads
            // `Searching` with the mate's id as the sole participant, and the search page lists
            // one member.
            Tap(p, Content + "/groupGameSelectUsersUIPrefab(Clone)/startButton");
            Assert.True(p.Until(() => Shown<GroupGameSearchUI>() && !Shown<GroupGameSelectUsersUI>()));
            lock (p.server.state) Assert.Equal($"Searching {mate}", $"{a.gameState} {string.Join(",", a.participants)}");
            Assert.Single(Shown<GroupGameSearchUI>().GetComponentsInChildren<GroupGameSearchMemberItemView>());

            // Cancelling returns the group to `Idle` and the page to member selection.
            Tap(p, Content + "/groupGameSearchUsersUIPrefab(Clone)/cancelButton");
            Assert.True(p.Until(() => Shown<GroupGameSelectUsersUI>() && !Shown<GroupGameSearchUI>()));
            lock (p.server.state) Assert.Equal(GroupGameState.Idle, a.gameState);

            // The mate is made an Officer before starting a search through the API. The search
            // page then appears on my device, pushed over the hub, with two member rows for the
            // two ids sent.
            lock (p.server.state) a.Member(mate).role = GroupRole.Officer;
            Assert.Contains("\"code\":0", As(p, mate, "GroupGames/StartSearching", new { userIds = new[] { me, mate } }));
            Assert.True(p.Until(() => Shown<GroupGameSearchUI>()?.GetComponentsInChildren<GroupGameSearchMemberItemView>().Length == 2));
        }

        // Group B searches first; my start matches both groups and the game opens for everyone.
        static GroupActiveGameUI Matched(Player p, long rival)
        {
            // Group B searches alone first, so my tap on start finds it waiting and the two groups
            // are matched into one game.
            Assert.Contains("\"code\":0", As(p, rival, "GroupGames/StartSearching", new { userIds = new[] { rival } }));
            Tap(p, Content + "/groupGameSelectUsersUIPrefab(Clone)/startButton");
            Assert.True(p.Until(() => Shown<GroupActiveGameUI>()));
            return Shown<GroupActiveGameUI>();
        }

        /// <summary>
        /// Read fresh on each use, because the status list is rebuilt when the page reloads.
        /// </summary>
        static GroupGameStatusItemView[] Items => ui.groupGameStatusUI.listViewContainer.GetComponentsInChildren<GroupGameStatusItemView>();

        [Fact]
        public void TwoSearchingGroupsAreMatched_TheActiveGameShowsBothTeams_AndItsStatusTheCategoriesToPlay()
        {
            using var p = new Player();
            var (me, _, rival) = Groups(p, false);
            var active = Matched(p, rival);
            Assert.Equal("گروه الف|گروه ب", active.totalStatus.currentGroup.displayNameText.text + "|" + active.totalStatus.opponentGroup.displayNameText.text);
            // Each group has a single participant, so the active game shows exactly one pairing
            // row. Its opponent side holds the guest label with the rival's id.
            var row = Assert.Single(active.GetComponentsInChildren<GroupActiveGameMemberItemView>());
            Assert.Contains($"text=\"مهمان {rival}\"", p.Type($"show {Content}/groupActiveGameUIPrefab(Clone)/listViewContainer/itemViewPrefab(Clone)/opponentUserInfoView"));
            GameServer.GroupGame game;
            // `Single` also checks that matching created exactly one group game.
            lock (p.server.state) game = p.server.state.groupGames.Single();

            Tap(p, Content + "/groupActiveGameUIPrefab(Clone)/startButton");
            // The status page shows one row per category of the game. On timeout, the last 3000
            // characters of the console are thrown.
            if (!p.Until(() => ui.groupGameStatusUI.isOpen && Items.Length == game.categories.Length)) throw new System.Exception(p.console.ToString()[^3000..]);
            // Each row must show a non-empty category text, and all of them must differ.
            Assert.Equal(game.categories.Length, Items.Select(i => i.categoryText.text).Where(t => t != "").Distinct().Count());
            Assert.All(Items, i => Assert.True(i.playButton.gameObject.activeSelf));
        }

        // Taps a category's play button, then per question: get ready, the right or a wrong option (a four-choice question).
        static void PlayRound(Player p, int item, params bool[] right)
        {
            var status = ui.groupGameStatusUI;
            // `item` indexes the category row; the path's `[n]` picks among same-named clones.
            Tap(p, $"{UI}/groupGameStatusUI/listViewContainer/itemViewPrefab(Clone)[{item}]/playButton");
            var game = status.questionUI.SelectCategory.Multichoice;
            // `i` counts answered questions and `taps` counts every tap. More than 12 taps, or a
            // wait that times out, throws with the console tail and the status page dump.
            for (int i = 0, taps = 0; i < right.Length; taps++)
            {
                if (taps > 12 || !p.Until(() => game.IsGameRun || status.getReadyUI.getReadyStatus == Sysavan.Presentation.HomePage.Home.GetReady.GetReadyStatus.Waiting))
                    throw new System.Exception(p.console.ToString()[^3000..] + p.Type($"show {UI}/groupGameStatusUI"));
                // `++i > 0` is evaluated only when a question is running and is then always true,
                // so `i` advances just on answer taps. The option tapped is the first whose
                // `IsAnswer` equals `right[i - 1]`. For (true, false, true) the sequence is: get
                // ready, right option, get ready, wrong option, and so on, until three answers are
                // given.
                var line = game.IsGameRun && ++i > 0 ? $"questionUI/SelectCategory/Multichoice/{game.Options.First(o => o.IsAnswer == right[i - 1]).name}" : "groupGameStatusUI/getReadyUI";
                Tap(p, $"{UI}/{line}");
            }
        }

        [Fact]
        public void APlayerPlaysARoundInACategory_TheStarsAndCountsReachBothGroups()
        {
            using var p = new Player();
            var (me, _, rival) = Groups(p, false);
            Matched(p, rival);
            Tap(p, Content + "/groupActiveGameUIPrefab(Clone)/startButton");
            Assert.True(p.Until(() => ui.groupGameStatusUI.isOpen && Items.Length > 0));
            // Two right answers out of three should give my group 2 points and two full stars.
            PlayRound(p, 0, true, false, true);
            GameServer.GroupGame game;
            lock (p.server.state) game = p.server.state.groupGames.Single();
            // The rival's group searched first, so my turn is the round's `second`. The test waits
            // until the server marks that turn finished.
            Assert.True(p.Until(() => { lock (p.server.state) return game.rounds.Single().second?.finished == true; }));
            Assert.True(p.Until(() => ui.groupGameStatusUI.totalStatus.currentGroup.totalPointsText.text == "2"));
            var mine = ui.groupGameStatusUI.listViewContainer.GetComponentInChildren<GroupGameUserInfoView>();
            // Only active star images count, and they are read in order: 2 right → full, full,
            // empty.
            Assert.Equal("starFullSprite,starFullSprite,starEmptySprite", string.Join(",", mine.starImages.Where(i => i.gameObject.activeSelf).Select(i => i.sprite.name)));
            // The rival's own view of the current game reports my group as the second side, with 2
            // points and 2 stars.
            Assert.Contains("\"secondGroupPoints\":2", As(p, rival, "GroupGames/GetCurrentGame", null));
            Assert.Contains("\"secondUserStarCount\":2", As(p, rival, "GroupGames/GetCurrentGame", null));
        }

        [Fact]
        public void AfterARound_ItsStarsOpenTheTurnDetails_EachAnswerInTheReviewView()
        {
            using var p = new Player();
            var (_, _, rival) = Groups(p, false);
            Matched(p, rival);
            Tap(p, Content + "/groupActiveGameUIPrefab(Clone)/startButton");
            Assert.True(p.Until(() => ui.groupGameStatusUI.isOpen && Items.Length > 0));
            PlayRound(p, 0, true, false, true);
            Assert.True(p.Until(() => ui.groupGameStatusUI.totalStatus.currentGroup.totalPointsText.text == "2"));
            // `Press` retries because the status list may still be reloading. The stars button on
            // my teammate row opens my turn's answers.
            Press(p, $"{UI}/groupGameStatusUI/listViewContainer/itemViewPrefab(Clone)[0]/listViewContainer/itemViewPrefab(Clone)/teammatePosition/groupGameUserInfoViewPrefab(Clone)/starsButton");
            var question = ui.groupGameStatusUI.questionUI;
            var view = question.ViewController;
            // The review opens in `View` mode on the first answer, which was right, so `Win` shows
            // while the status page is hidden.
            Assert.True(p.Until(() => question.viewMode == Sysavan.Presentation.HomePage.Home.Questions.QuestionViewMode.View && view.Win.activeSelf));
            Assert.False(ui.groupGameStatusUI.gameObject.activeSelf);
            Assert.True(view.IsGroupQuestion);
            Assert.False(view.PreviousButton.gameObject.activeSelf);
            // The answers were right, wrong, right. The second shows `Lose` with a previous
            // button, and the third shows `Win` with no next button, as it is the last.
            Tap(p, $"{UI}/questionUI/ViewController/NextButton");
            Assert.True(view.Lose.activeSelf && view.PreviousButton.gameObject.activeSelf);
            Tap(p, $"{UI}/questionUI/ViewController/NextButton");
            Assert.True(view.Win.activeSelf && !view.NextButton.gameObject.activeSelf);
            // Escape closes the review and brings the status page back.
            p.Type("key escape");
            Assert.True(p.Until(() => !question.isOpen && ui.groupGameStatusUI.gameObject.activeSelf));
        }

        // Group B (1 star) against group A (my 2 stars) in a game whose time ran out while I was away.
        [Fact]
        public void AGameWhoseTimeIsUpEnds_TheResultAndRewardShow_AndTheLastGameAndHistoryOpenIt()
        {
            using var p = new Player();
            long coins = 0;
            var (me, _, rival) = Groups(p, false, (s, a, b) =>
            {
                (a.participants, a.searcherId, b.participants, b.searcherId) = (new[] { a.members[0].id }, a.members[0].id, new[] { b.members[0].id }, b.members[0].id);
                var game = s.CreateGroupGame(b, a);
                // Moving the start back by the game's duration plus one hour makes the game
                // already over when the client boots.
                game.startDate = game.startDate.AddHours(-s.data.groupGames.gameDurationHours - 1);
                var round = s.AddGroupGameRound(game, game.categories[0]);
                // Builds a confirmed, finished turn of three answers where the first `stars` are
                // right. For example, `stars` = 2 gives right, right, wrong.
                GameServer.GroupGameTurn Turn(long id, int stars) => new GameServer.GroupGameTurn { userId = id, confirmed = true, finished = true,
                    answers = Enumerable.Range(0, 3).Select(i => new Sysavan.Services.Models.GroupGames.GroupGameAnswer { rightAnswered = i < stars }).ToList() };
                (round.first, round.second) = (Turn(b.members[0].id, 1), Turn(a.members[0].id, 2));
                // My balance before the game is settled, so the reward can be measured against it.
                coins = s.accounts[a.members[0].id].details.coins;
            });
            // The finished game shows on the selection page as the latest game: A with 2 against B
            // with 1.
            var last = Shown<GroupGameSelectUsersUI>().latestGameStatus;
            Assert.True(last.gameObject.activeSelf);
            Assert.Equal("گروه الف 2|گروه ب 1", $"{last.currentGroup.displayNameText.text} {last.currentGroup.totalPointsText.text}|{last.opponentGroup.displayNameText.text} {last.opponentGroup.totalPointsText.text}");
            // The server paid my 2 points at 500 coins each, 2 × 500 = 1000, and the client's
            // balance catches up to the same total.
            lock (p.server.state) Assert.Equal(coins + 2 * 500, p.server.state.accounts[me].details.coins);
            Assert.True(p.Until(() => p.Service<IAccountService>().data.coins == coins + 1000));

            // Opening the latest game shows its status in `History` mode with my reward, and no
            // category can be played.
            Tap(p, Content + "/groupGameSelectUsersUIPrefab(Clone)/latestGameStatus/button");
            var status = ui.groupGameStatusUI;
            Assert.True(p.Until(() => status.isOpen && status.viewMode == GroupGameStatusViewMode.History));
            Assert.Equal("جایزه تو: 1000 سکه", status.rewardText.text);
            Assert.All(Items, i => Assert.False(i.playButton.gameObject.activeSelf));

            p.Type("key escape");
            Assert.True(p.Until(() => !status.isOpen));
            Tap(p, UI + "/historyButton");
            Assert.True(p.Until(() => ui.groupGameHistoryUI.isOpen));
            // The history page lists this one game, and tapping it reopens the same status in
            // `History` mode with the history page hidden.
            var item = Assert.Single(ui.groupGameHistoryUI.GetComponentsInChildren<Sysavan.Presentation.HomePage.Groups.Games.History.GroupGameHistoryItemView>());
            Assert.Equal("بردین", item.resultText.text);
            Tap(p, UI + "/groupGameHistoryUI/listViewContainer/itemViewPrefab(Clone)/button");
            Assert.True(p.Until(() => status.isOpen && status.viewMode == GroupGameStatusViewMode.History && !ui.groupGameHistoryUI.gameObject.activeSelf));
        }
    }
}
