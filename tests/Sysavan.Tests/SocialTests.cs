/*
 * Tests friends, search, rankings, leagues and statistics with the same Player harness as
 * ShopTests. Start creates other server accounts with the given name, level and score, marks this
 * device's account past its first run, and runs an optional setUp under the state lock. It then
 * boots and waits for a dialog-free home menu. Tests click by hierarchy paths, which PathOf
 * indexes where sibling names repeat, and read list contents as ids through Rows or the scroll
 * controllers' data. Server state is read back under the lock.
 */
using System;
using System.Linq;
using Sysavan.Core.Dialogs;
using Sysavan.Presentation.HomePage;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.HomePage.Groups.Ranking;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.HomePage.Home.Friends.FriendList;
using Sysavan.Presentation.HomePage.Home.Friends.SearchUsers;
using Sysavan.Services;
using Sysavan.Stats;
using Sysavan.Presentation.HomePage.Statistics.History;
using Sysavan.WebApi.Models.Games;
using UnityEngine;
using Xunit;

namespace Sysavan.Tests
{
    // Friends, user search, the user card and profile, rankings, leagues, statistics.
    [Collection("PersistentDataPath")]
    public class SocialTests
    {
        // NAME[i] where siblings share the name (list rows).
        static string PathOf(Component c)
        {
            var parent = c.transform.parent;
            if (!parent) return c.name;
            // same holds only the siblings sharing c's name; e.g. c as the second of three "Row"
            // children gives ".../Row[1]", while a unique name gets no suffix.
            var same = parent.Cast<Transform>().Where(t => t.name == c.name).ToList();
            return PathOf(parent) + "/" + c.name + (same.Count > 1 ? $"[{same.IndexOf(c.transform)}]" : "");
        }

        /// <summary>
        /// Returns the first active dialog of type T under the dialog manager, or null if none is
        /// shown.
        /// </summary>
        static T Dialog<T>() where T : DialogBox => DialogBoxManager.current.GetComponentInChildren<T>();

        static GameServer.Account Me(Player p) => p.server.state.accounts[p.Service<IAccountService>().userId];

        // Other players on the same server, and this device started again past its first-run dialogs.
        static GameServer.Account[] Start(Player p, Action<GameServer.Account, GameServer.Account[]> setUp = null, params (string name, int level, int score)[] others)
        {
            p.NewGame();
            GameServer.Account[] accounts;
            lock (p.server.state)
            {
                accounts = others.Select((o, i) =>
                {
                    // Each other account gets its id text from its position, as "other-0",
                    // "other-1" and so on.
                    var a = p.server.state.CreateAccount("other-" + i, false);
                    (a.details.displayName, a.details.level, a.details.score) = o;
                    return a;
                }).ToArray();
                var me = Me(p);
                me.details.tutorialCompleted = me.details.firstGamePlayed = true;
                // Today's date counts as claimed, so no daily-reward dialog keeps the wait below
                // from finishing.
                me.dailyRewardDate = GameServer.State.Now.Date;
                setUp?.Invoke(me, accounts);
            }
            p.Boot();
            // If home is not reached, the failure message carries the server's error stack traces
            // and the last 2000 console characters.
            Assert.True(p.Until(() => HomePageUI.current && HomePageUI.current.homeUI.gameMenuUI.isOpen && !DialogBoxManager.current.GetComponentInChildren<DialogBox>()),
                string.Join("\n", p.server.state.errors.Select(e => e.stackTrace)) + p.console.ToString().Substring(Math.Max(0, p.console.ToString().Length - 2000)));
            return accounts;
        }

        /// <summary>
        /// Reads the id from the last space-separated word of each row's name; e.g. "Row 42" gives
        /// 42. A name not ending in a number throws FormatException.
        /// </summary>
        static long[] Rows<T>(Component list) where T : Component =>
            list.GetComponentsInChildren<T>().Select(r => long.Parse(r.name.Split(' ').Last())).ToArray();

        // An empty search is refused; by name, by level and score ranges, by user id; the friend list and removing a friend.
        [Fact]
        public void FriendsSearchByNameAndFiltersAndRemoveFriend()
        {
            using var p = new Player();
            // Sara (3, 40), Saman (7, 90) and Ali (5, 60) are created, and only Saman starts as a
            // friend.
            var others = Start(p, (me, o) => me.friends.Add(o[1].details.id), ("Sara", 3, 40), ("Saman", 7, 90), ("Ali", 5, 60));
            var menu = HomePageUI.current.homeUI.gameMenuUI;
            p.Type("click " + PathOf(menu.friendsButton));
            Assert.True(p.Until(() => menu.friendsUI.searchUsersUI && menu.friendsUI.searchUsersUI.isActiveAndEnabled));
            var search = menu.friendsUI.searchUsersUI;
            p.Type("click " + PathOf(search.submitButton));
            // A submit with every field empty is refused with a message that starts with this
            // text.
            Assert.True(p.Until(() => p.messageBox && p.messageBox.messageText.text.StartsWith("نام یا یکی از موارد جستجو را وارد کن")));
            p.Type("click DialogBoxManager/MessageBox/cancelButton");
            Assert.True(p.Until(() => !p.messageBox));
            p.Type($"type {PathOf(search.displayNameInputField)} sa");
            p.Type("click " + PathOf(search.submitButton));
            // "sa" finds Sara and Saman but not Ali, with Saman (others[1]) listed first.
            Assert.True(p.Until(() => Rows<UserItemView>(search.scrollController).Length == 2));
            Assert.Equal(new[] { others[1].details.id, others[0].details.id }, Rows<UserItemView>(search.scrollController));

            p.Type("click " + PathOf(search.advancedSearchButton));
            // Typing nothing clears the name field, so only the advanced filters apply.
            p.Type($"type {PathOf(search.displayNameInputField)} ");
            // Level at least 4 and score at most 80 rules out Sara by level and Saman by score,
            // leaving only Ali.
            p.Type($"type {PathOf(search.advancedSearchUI.levelStartInputField)} 4");
            p.Type($"type {PathOf(search.advancedSearchUI.scoreEndInputField)} 80");
            p.Type("click " + PathOf(search.submitButton));
            Assert.True(p.Until(() => Rows<UserItemView>(search.scrollController).SequenceEqual(new[] { others[2].details.id })));
            // With the level and score filters still filled in, searching by Saman's id gives no
            // result.
            p.Type($"type {PathOf(search.advancedSearchUI.userIdInputField)} {others[1].details.id}");
            p.Type("click " + PathOf(search.submitButton));
            Assert.True(p.Until(() => search.zeroResultFoundGameObject.activeSelf && Rows<UserItemView>(search.scrollController).Length == 0));

            // Tab 1 holds the friend list, which shows only Saman.
            p.Type("click " + PathOf(menu.friendsUI.tabContainer.buttons[1].button));
            var friends = menu.friendsUI.friendListUI;
            Assert.True(p.Until(() => Rows<FriendItemView>(friends.scrollController).SequenceEqual(new[] { others[1].details.id })));
            p.Type("click " + PathOf(friends.GetComponentInChildren<FriendItemView>().removeButton));
            p.Type("click DialogBoxManager/MessageBox/yesButton");
            Assert.True(p.Until(() => friends.zeroResultFoundGameObject.activeSelf && Rows<FriendItemView>(friends.scrollController).Length == 0));
            // Removing the friend empties the server's list too.
            lock (p.server.state) Assert.Empty(Me(p).friends);
        }

        // From a search row: add as friend (the 50th, then the 51st is refused), ask for a friendly game (a second ask waits), the profile.
        [Fact]
        public void UserCardAddsFriendUpToLimitAsksFriendlyGameAndOpensProfile()
        {
            using var p = new Player();
            // 51 others are created: Sara0 and Sara1, then X2 to X50, all level 4 with scores 100
            // down to 50. X2..X50 are already friends, which makes 49, so adding Sara0 reaches 50.
            var others = Start(p, (me, o) => me.friends.AddRange(o.Skip(2).Select(a => a.details.id)),
                Enumerable.Range(0, 51).Select(i => (i < 2 ? "Sara" + i : "X" + i, 4, 100 - i)).ToArray());
            var menu = HomePageUI.current.homeUI.gameMenuUI;
            p.Type("click " + PathOf(menu.friendsButton));
            Assert.True(p.Until(() => menu.friendsUI.searchUsersUI && menu.friendsUI.searchUsersUI.isActiveAndEnabled));
            var search = menu.friendsUI.searchUsersUI;
            p.Type($"type {PathOf(search.displayNameInputField)} sara");
            p.Type("click " + PathOf(search.submitButton));
            Assert.True(p.Until(() => Rows<UserItemView>(search.scrollController).Length == 2));
            // Row i is expected to belong to others[i]; Card waits until the opened card shows
            // that user.
            UserDialogBox Card(int i)
            {
                p.Type("click " + PathOf(search.scrollController.GetComponentsInChildren<UserItemView>()[i].button));
                Assert.True(p.Until(() => Dialog<UserDialogBox>() && Dialog<UserDialogBox>().userId == others[i].details.id));
                return Dialog<UserDialogBox>();
            }
            void Refused(string message)
            {
                Assert.True(p.Until(() => p.messageBox && p.messageBox.messageText.text == message));
                p.Type("click DialogBoxManager/MessageBox/okButton");
                Assert.True(p.Until(() => !p.messageBox));
            }

            // The first add succeeds and closes the card, bringing the server's friend count to
            // 50.
            p.Type("click " + PathOf(Card(0).addFriendButton));
            Assert.True(p.Until(() => !Dialog<UserDialogBox>()));
            lock (p.server.state) Assert.Equal(50, Me(p).friends.Count);
            p.Type("click " + PathOf(Card(0).addFriendButton));
            // Adding Sara0 again is refused because she is already a friend, and the card stays
            // open until cancelled.
            Refused("این کاربر در لیست دوستات هست");
            p.Type("click " + PathOf(Dialog<UserDialogBox>().cancelButton));
            Assert.True(p.Until(() => !Dialog<UserDialogBox>()));
            p.Type("click " + PathOf(Card(1).addFriendButton));
            // With 50 friends, adding Sara1 is refused and she is not stored; her card stays open
            // for the next step.
            Refused("بیشتر از این نمیتونی به لیست دوستات اضافه کنی");
            lock (p.server.state) Assert.DoesNotContain(others[1].details.id, Me(p).friends);

            // The friendly-game request is stored in the other player's friendlyGameRequests.
            p.Type("click " + PathOf(Dialog<UserDialogBox>().requestFriendlyGameButton));
            Assert.True(p.Until(() => !Dialog<UserDialogBox>()));
            lock (p.server.state) Assert.Contains(Me(p).details.id, others[1].friendlyGameRequests);
            p.Type("click " + PathOf(Card(1).requestFriendlyGameButton));
            // A second request to the same player is refused while the first is pending.
            Refused("درخواست در انتظار تایید است");

            p.Type("click " + PathOf(Dialog<UserDialogBox>().profileButton));
            Assert.True(p.Until(() => Dialog<ProfileDialogBox>()));
            var stats = Dialog<ProfileDialogBox>().statsUI;
            // The profile shows Sara1's name and id.
            Assert.Equal(("Sara1", others[1].details.id), (stats.userInfoView.displayNameView.displayNameText.text, stats.UserId));
        }

        // Users by score (two pages, near me), level and donations; groups by score and wins (near mine); a tap opens the card or group.
        [Fact]
        public void RankingsListUsersAndGroupsTopNearAndOpenEntries()
        {
            using var p = new Player();
            GameServer.Group theirs = null;
            // This device's account gets score 0 and level 1, so it ranks below all 51 others on
            // score. U0..U50 are created with levels 50 down to 0 and scores 10 up to 510. U5 gets
            // 30 in donations. A group of this player with U0 gets 7 wins, and U50's group gets 2.
            var others = Start(p, (me, o) =>
            {
                (me.details.score, me.details.level) = (0, 1);
                p.server.state.donations[o[5].details.id] = 30;
                var mine = p.server.state.CreateGroup(me, 1, "ما", "", GroupJoiningState.Open, 0, 0, null);
                p.server.state.AddGroupMember(mine, o[0].details.id, GroupRole.Member);
                mine.wins = 7;
                theirs = p.server.state.CreateGroup(o[50], 2, "آنها", "", GroupJoiningState.Open, 0, 0, null);
                theirs.wins = 2;
            }, Enumerable.Range(0, 51).Select(i => ("U" + i, 50 - i, 10 * i + 10)).ToArray());
            p.Type("click " + PathOf(HomePageUI.current.homeUI.gameMenuUI.rankingButton));
            // The score tab opens first and builds 50 rows, the first page.
            Assert.True(p.Until(() => Dialog<RankingDialogBox>() && Dialog<RankingDialogBox>().UserScrollController.GetComponentsInChildren<RankingItemView>().Length == 50));
            var ranking = Dialog<RankingDialogBox>();
            // The built rows, in order (a list's cells are built once its scroller has started).
            long[] Users() => ranking.UserScrollController.GetComponentsInChildren<RankingItemView>().OrderBy(v => v.dataIndex).Select(v => ranking.UserScrollController.data[v.dataIndex].UserId).ToArray();
            long[] Groups() => ranking.GroupScrollController.GetComponentsInChildren<GroupRankingItemView>().OrderBy(v => v.dataIndex).Select(v => ranking.GroupScrollController.data[v.dataIndex].Id).ToArray();
            var myId = p.Service<IAccountService>().userId;
            // U50 has the highest score, 510, and is rank 1.
            Assert.Equal((others[50].details.id, 1), (Users()[0], ranking.UserScrollController.data[0].Rank));
            // Scrolling far past the end loads the next page: 52 rows, the 51 others and this
            // player last.
            p.Type($"call {PathOf(ranking.UserScrollController.scroller)} set_ScrollPosition 100000");
            Assert.True(p.Until(() => Users().Length == 52 && Users()[51] == myId));
            // Dropdown value 1 gives the rows near this player: the ten just above, from U9 (score
            // 100) down, then this player.
            p.Type($"call {PathOf(ranking.Dropdown)} set_value 1");
            Assert.True(p.Until(() => Users().Length == 11 && Users()[10] == myId && Users()[0] == others[9].details.id));
            p.Type($"call {PathOf(ranking.Dropdown)} set_value 0");
            // Tab 0 ranks by level, so U0 with level 50 leads.
            p.Type("click " + PathOf(ranking.tabContainer.buttons[0].button));
            Assert.True(p.Until(() => Users().Length == 50 && Users()[0] == others[0].details.id));
            // Tab 2 ranks by donations, where U5's 30 is first.
            p.Type("click " + PathOf(ranking.tabContainer.buttons[2].button));
            Assert.True(p.Until(() => Users().FirstOrDefault() == others[5].details.id && ranking.UserScrollController.data[0].Donate == 30));
            // The row for dataIndex 0 is picked, since hierarchy order may differ from list order.
            var row = ranking.UserScrollController.GetComponentsInChildren<RankingItemView>().First(v => v.dataIndex == 0);
            p.Type("click " + PathOf(row.Button));
            Assert.True(p.Until(() => Dialog<UserDialogBox>() && Dialog<UserDialogBox>().userId == others[5].details.id));
            p.Type("click " + PathOf(Dialog<UserDialogBox>().cancelButton));
            Assert.True(p.Until(() => !Dialog<UserDialogBox>()));

            p.Type("click " + PathOf(ranking.tabContainerParent.buttons[1].button));
            var mineId = p.Service<IStartupService>().gameData.groupId;
            // The group score tab lists U50's group before this player's group.
            Assert.True(p.Until(() => Groups().SequenceEqual(new[] { theirs.id, mineId.Value })));
            p.Type("click " + PathOf(ranking.groupTabContainer.buttons[1].button));
            // The wins tab puts this player's group (7 wins) before the other (2 wins).
            Assert.True(p.Until(() => Groups().SequenceEqual(new[] { mineId.Value, theirs.id })));
            p.Type($"call {PathOf(ranking.GroupDropdown)} set_value 1");
            // The near-mine view keeps the same order and flags the first row as this player's
            // group.
            Assert.True(p.Until(() => Groups().SequenceEqual(new[] { mineId.Value, theirs.id }) && ranking.GroupScrollController.data[0].IsMyGroup));
            var groupRow = ranking.GroupScrollController.GetComponentsInChildren<GroupRankingItemView>().First(v => v.dataIndex == 1);
            p.Type("click " + PathOf(groupRow.groupItemView.button));
            // Tapping the other group's row opens its profile, which shows that group's uniqueId.
            Assert.True(p.Until(() => ranking.groupProfileUI.isOpen && ranking.groupProfileUI.uniqueIdText.text.Contains(theirs.uniqueId)));
        }

        // Daily top users with my row and the countdown to midnight, the day before, the weekly countdown, the help box's rewards.
        [Fact]
        public void LeaguesShowTopUsersMyRowCountdownHistoryAndRewards()
        {
            using var p = new Player();
            var now = GameServer.State.Now;
            var others = Start(p, (me, o) =>
            {
                // Dated score entries feed the leagues: this player 10 and A 30 today, B 50 at
                // noon yesterday. The total score of 25 is kept apart from them.
                me.scores.Add((now, 10));
                me.details.score = 25;
                o[0].scores.Add((now, 30));
                o[1].scores.Add((now.Date.AddDays(-1).AddHours(12), 50));
            }, ("A", 3, 40), ("B", 3, 40));
            var league = HomePageUI.current.homeUI.gameMenuUI.leagueUI;
            var myId = p.Service<IAccountService>().userId;
            long[] Users() => league.leagueScrollController.data?.Select(r => r.userId).ToArray();
            p.Type("click " + PathOf(HomePageUI.current.homeUI.gameMenuUI.leagueButton));
            // The daily list holds A then this player and leaves out B's score from yesterday;
            // this player's own row view is shown.
            Assert.True(p.Until(() => Users()?.SequenceEqual(new[] { others[0].details.id, myId }) == true && league.selfLeagueItemView.gameObject.activeSelf));
            Assert.Equal(new[] { 30, 10 }, league.leagueScrollController.data.Select(r => r.leagueScore));
            // The own row shows the day's league score, 10, as wins, next to the total score, 25.
            Assert.Equal(("10", "25"), (league.selfLeagueItemView.win.text, league.selfLeagueItemView.userInfoView.score));
            var timer = league.leagueTimer.timerValues;
            // Waits for a non-empty, non-zero hour count, except during hour 23, when zero hours
            // is expected.
            Assert.True(p.Until(() => timer.hours.text != "" && timer.hours.text != "0" || DateTime.Now.Hour == 23));
            // The hours left to midnight, with one below allowed for a rollover between reads;
            // e.g. at 14:20 that is 9, so 8 to 9 pass.
            Assert.InRange(int.Parse(timer.hours.text), (DateTime.Today.AddDays(1) - DateTime.Now).Hours - 1, (DateTime.Today.AddDays(1) - DateTime.Now).Hours);
            // The daily countdown hides its days field.
            Assert.False(timer.days.transform.parent.gameObject.activeSelf);

            // The back button moves to the day before: only B is listed, and this player's own row
            // is hidden because there is no entry for this player that day.
            p.Type("click " + PathOf(league.backButton));
            Assert.True(p.Until(() => Users()?.SequenceEqual(new[] { others[1].details.id }) == true && !league.selfLeagueItemView.gameObject.activeSelf));
            Assert.Equal(("یک روز قبل", true), (league.title.text, league.nextButton.gameObject.activeSelf));

            p.Type("click " + PathOf(league.tabContainer.buttons[1].button));
            // DayOfWeek runs from Sunday 0 to Saturday 6, and (day + 1) % 7 counts days since
            // Saturday. So weekEnd is the next Saturday at midnight; e.g. on Wednesday, 7 - 4 = 3
            // days ahead, and on Saturday a full 7.
            var weekEnd = DateTime.Today.AddDays(7 - ((int)DateTime.Today.DayOfWeek + 1) % 7);
            // Tab 1 is the weekly league, whose days countdown should match the whole days left
            // until weekEnd.
            Assert.True(p.Until(() => Users()?.Contains(myId) == true && timer.days.text == (weekEnd - DateTime.Now).Days.ToString()));
            Assert.Equal("", league.title.text);

            p.Type("click " + PathOf(HomePageUI.current.header.helpButton));
            Assert.True(p.Until(() => HomePageUI.current.header.helpBalloonBox.opened));
            // The help balloon lists the league rewards, among them this daily first-place text.
            Assert.Contains("نفر اول لیگ روزانه 100 سکه", HomePageUI.current.header.helpBalloonBox.message);
        }

        // A finished game as the server keeps it: my turn in History with the given right/wrong answers, the other's turn all right or all wrong.
        static void Finished(GameServer.State s, GameServer.Account me, GameServer.Account other, Difficulty difficulty, bool iWin, params bool[] mine)
        {
            // Builds one finished round-one record for a user, with one answer detail for each
            // flag.
            GameApiModel.UserGameRoundModel Turn(long user, bool[] answers) => new GameApiModel.UserGameRoundModel
            {
                userId = user, finished = true, round = GameRoundNumber.One,
                gameRoundDetails = answers.Select(a => new GameApiModel.UserGameRoundModel.UserGameRoundDetailModel { rightAnswered = a }).ToArray()
            };
            GameApiModel.UserModel User(GameServer.Account a) => new GameApiModel.UserModel { id = a.details.id, displayName = a.details.displayName, level = a.details.level };
            // A ranked, finished game that started two hours ago and ended one hour ago, with one
            // History round. The other player's answers are all the opposite of iWin, so all wrong
            // when this player wins.
            var g = new GameApiModel
            {
                id = s.NextGameId(), gameType = GameType.Ranked, gameState = GameState.Finished, difficulty = difficulty,
                startDate = GameServer.State.Now.AddHours(-2), endDate = GameServer.State.Now.AddHours(-1), firstUser = User(me), secondUser = User(other),
                firstUserGameResult = new GameApiModel.UserGameResultModel { coinsReward = 7 }, secondUserGameResult = new GameApiModel.UserGameResultModel(),
                rounds = new[] { new GameApiModel.GameRoundModel { round = GameRoundNumber.One, selectedCategory = Category.History } },
                gameRounds = new[] { Turn(me.details.id, mine), Turn(other.details.id, mine.Select(_ => !iWin).ToArray()) }
            };
            // The game is stored under its new id together with an empty Match under the same id.
            s.games[g.id] = g;
            s.matches[g.id] = new GameServer.Match();
        }

        [Fact]
        public void StatisticsShowHistoryOpeningOpponentCardAndMyStatsPerCategory()
        {
            using var p = new Player();
            var others = Start(p, (me, o) =>
            {
                // An easy win answered right, right, wrong, and a hard loss answered wrong, wrong,
                // right. This gives 2 of 3 easy answers right, 1 of 3 hard, and none medium.
                Finished(p.server.state, me, o[0], Difficulty.Easy, true, true, true, false);
                Finished(p.server.state, me, o[0], Difficulty.Hard, false, false, false, true);
            }, ("Rival", 6, 70));
            var home = HomePageUI.current;
            Assert.True(p.Until(() => home.bottomNavigation.canvasGroup.blocksRaycasts));
            // Bottom button 1 opens the statistics page, whose history tab shows first.
            p.Type("click " + PathOf(home.bottomNavigation.buttons[1]));
            var history = home.GetComponentInChildren<HistoryUI>(true);
            // Waits for both games to be listed and for the page transition to end, so the clicks
            // below reach the rows.
            Assert.True(p.Until(() => history.GetComponentsInChildren<HistoryItemView>().Length == 2 && !home.pageNavigation.isInTransition));
            var items = history.GetComponentsInChildren<HistoryItemView>();
            // A bool key puts texts equal to the first expected string ahead (false sorts before
            // true), so the check holds in either row order.
            Assert.Equal(new[] { "بردی", "باختی" }, items.Select(v => v.Result.Value.text).OrderBy(t => t != "بردی"));
            Assert.All(items, v => Assert.Equal("Rival", v.userInfoView.displayNameView.displayNameText.text));
            // Tapping a history row opens the opponent's card.
            Assert.DoesNotContain("error", p.Type($"click {PathOf(items[0])}"));
            Assert.True(p.Until(() => Dialog<UserDialogBox>() && Dialog<UserDialogBox>().userId == others[0].details.id));
            p.Type("click " + PathOf(Dialog<UserDialogBox>().cancelButton));
            Assert.True(p.Until(() => !Dialog<UserDialogBox>() && !home.pageNavigation.isInTransition));

            var statistics = home.GetComponentInChildren<Sysavan.Presentation.HomePage.Statistics.StatisticsUI>(true);
            // Tab 1 holds this player's own stats, built with one CategoryInformation view.
            p.Type("click " + PathOf(statistics.tabContainer.buttons[1].button));
            Assert.True(p.Until(() => statistics.statsUI.GetComponentInChildren<CategoryInformation>()));
            Assert.Equal((1, 1, 2), (statistics.statsUI.Wins, statistics.statsUI.Losses, statistics.statsUI.NumberOfAllGames));
            var category = statistics.statsUI.GetComponentInChildren<CategoryInformation>();
            // Each text is right answers over questions for that difficulty in the History
            // category.
            Assert.Equal(("2 / 3", "0 / 0", "1 / 3"), (category.easyText.text, category.mediumText.text, category.hardText.text));
        }
    }
}
