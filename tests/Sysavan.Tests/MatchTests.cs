/*
 * Plays one-on-one matches through the client UI. Tests prepare accounts in the server's state
 * under a lock and boot one or two `Player` instances against the same server, created with `new
 * Player(p1)`. They drive play by typed click, type, key and show commands. Games are built turn
 * by turn by starting a ranked match, answering questions and sending results. Turn timeouts are
 * forced by moving the server's turn start time back. The `menu` and `status` accessors read
 * `HomePageUI.current` on each use, and `Home` is called on a player before its screens are
 * checked.
 */
using System.Linq;
using Sysavan.Core.Dialogs;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.HomePage;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.HomePage.Home.GameMenu;
using Sysavan.Presentation.HomePage.Home.GameStatus;
using Sysavan.Presentation.HomePage.Home.GetReady;
using Sysavan.Presentation.HomePage.Home.Questions;
using Sysavan.Services;
using Xunit;

namespace Sysavan.Tests
{
    // 1-vs-1 matches: two devices on one server stand-in, driven by typed commands as players tap.
    [Collection("PersistentDataPath")]
    public class MatchTests
    {
        /// <summary>
        /// `Play` is the status button that starts the current player's turn in the round list.
        /// </summary>
        const string Menu = "HomePageUI/pageNavigation/newPageFrame/homeUI/gameMenuUI", Status = Menu + "/gameStatusUI",
            Play = Status + "/roundListUI/statusButton/button";

        static GameMenuUI menu => HomePageUI.current.homeUI.gameMenuUI;
        static GameStatusUI status => menu.gameStatusUI;

        // The server offers only four-choice categories (0–16) from its question data.
        static void FourChoiceOnly(GameServer.State s)
        {
            lock (s)
                foreach (var category in s.data.questions.Keys.Where(c => (int) c > 16).ToList())
                    s.data.questions.Remove(category);
        }

        // A new guest, then at home as a returning player: past the first-run tutorial and today's daily reward.
        static long Ready(Player p, GameServer.State s)
        {
            // `NewGame` comes before the id is read, so the flags below go to this device's fresh
            // account.
            p.NewGame();
            var id = p.Service<IAccountService>().userId;
            lock (s)
            {
                var account = s.accounts[id];
                account.details.tutorialCompleted = account.details.firstGamePlayed = true;
                account.dailyRewardDate = GameServer.State.Now.Date;
            }
            // Booting again after the edits makes the client load the account with the tutorial
            // and reward already done.
            Home(p);
            return id;
        }

        static void Home(Player p)
        {
            // Reboots and waits for the game menu. This refreshes the home lists and brings a
            // player back after actions elsewhere.
            p.Boot();
            Assert.True(p.AtHome() && p.Until(() => HomePageUI.current && menu.isOpen));
        }

        // A tap as a player makes it: the click, then the frames of a player's pace.
        static void Tap(Player p, string path)
        {
            // The click reply is shown in the failure message. The short never-true wait then
            // gives the page frames to react.
            var said = p.Type("click " + path); Assert.True(!said.Contains("error"), said);
            p.Until(() => false, 0.2);
        }

        static void NewRankedMatch(Player p, string by = "coins")
        {
            Tap(p, $"{Menu}/newGameButton");
            // `by` is the button's name prefix: "coins" taps `coinsRankedMatchButton` and "energy"
            // taps `energyRankedMatchButton`.
            Tap(p, $"{Menu}/selectGameTypeUI/{by}RankedMatchButton/button");
            Assert.True(p.Until(() => status.isOpen && status.game != null));
            p.Until(() => false, 0.2); // a player's pace: the page's first frame (its Start wires the buttons) comes before the next tap
        }

        static void Answer(Player p, params bool[] right) => Answer(p, null, right);

        // After "play": the first offered category, the question tutorial's OK, get ready and an answer per question (after
        // `help` on the first one), until the answers are sent.
        static void Answer(Player p, System.Action help, params bool[] right)
        {
            // Each pass waits for one of four states: a question running, category selection open,
            // the question tutorial showing, or get ready waiting. It then taps what that state
            // needs. `i` advances only on an answer, so any number of category, tutorial and
            // get-ready taps can come between answers.
            var ui = status.questionUI;
            var game = ui.SelectCategory.Multichoice;
            var sent = false;
            // The round list raises this once the answers reach the server, and the method waits
            // for it after the last answer.
            status.roundListUI.onAnswersSubmitted += _ => sent = true;
            for (var i = 0; i < right.Length;)
            {
                Assert.True(p.Until(() => game.IsGameRun || status.selectGameCategoryUI.isOpen || ui.isOpen && ui.viewMode == QuestionViewMode.Tutorial
                                          || status.getReadyUI.getReadyStatus == GetReadyStatus.Waiting));
                // `help` runs only when the first question is running, before it is answered.
                if (game.IsGameRun && i == 0) help?.Invoke();
                var answer = i < right.Length && right[i];
                // An option already `Selected` is skipped, so after a hint has marked wrong
                // options a wrong answer still hits an unmarked one.
                var line = game.IsGameRun && ++i > 0 ? $"questionUI/SelectCategory/Multichoice/{game.Options.First(o => o.IsAnswer == answer && !o.Selected).name}"
                    : status.selectGameCategoryUI.isOpen ? "selectGameCategoryUI/categoryCardContainer/categoryCardPrefab(Clone)/button"
                    : ui.isOpen ? "questionUI/Tutorial/OkButton" : "getReadyUI";
                Tap(p, $"{Status}/{line}");
            }
            Assert.True(p.Until(() => sent));
        }

        // The first player plays round 1 of a new ranked match; the second, a new guest, joins it and is at its status page.
        static (long first, long second) Matched(Player p1, Player p2)
        {
            var s = p1.server.state;
            FourChoiceOnly(s);
            // The first player starts a ranked match and answers 2 of 3 right. The second then
            // starts one of their own, and the server puts them into the first player's waiting
            // game, as the competitor check shows.
            var first = Ready(p1, s);
            NewRankedMatch(p1);
            Tap(p1, Play);
            Answer(p1, true, true, false);
            var second = Ready(p2, s);
            NewRankedMatch(p2);
            Assert.Equal(first, status.game.GetCompetitor(second).id);
            return (first, second);
        }

        // A player opens a user's card from the user search and requests a friendly game.
        static void RequestFriendlyGame(Player p, string displayName)
        {
            // The user search page inside the friends section of the game menu.
            const string search = Menu + "/friendsUI/pageNavigation/newPageFrame/searchUsersUI";
            // Friends is opened only if closed, so a second request in a row does not toggle it
            // shut.
            if (!menu.friendsUI.isOpen) Tap(p, $"{Menu}/friendsButton");
            Assert.DoesNotContain("error", p.Type($"type {search}/displayNameInputField {displayName}"));
            Tap(p, $"{search}/submitButton");
            Assert.True(p.Until(() => p.Type($"show {search}/scrollController").Contains("UserItemView")));
            // The result row is named "Id " followed by the display name's second space-separated
            // word. A name with no space would throw here.
            Tap(p, $"{search}/scrollController/scroller/Container/Id {displayName.Split(' ')[1]}/button");
            Tap(p, "DialogBoxManager/UserDialogBox/requestFriendlyGameButton");
        }

        static GameServer.Account Account(GameServer.State s, long id)
        {
            // The account returned is live, so fields read after the lock is released may change
            // under the server.
            lock (s) return s.accounts[id];
        }

        [Fact]
        public void RankedMatchIsPaidWithCoinsOrAnEnergyAndWaitsUnderMyTurn_WithoutEnoughTheRunOutDialogOpens()
        {
            using var p = new Player();
            p.NewGame();
            var account = p.Service<IAccountService>();
            // The ranked price comes from the startup game data the client received.
            int coins = account.data.coins, energies = account.data.energies, price = p.Service<IStartupService>().gameData.settings.rankedMatchCoins;

            // Coins are charged on both the client and the server, and the new ranked game waits
            // on the "my turn" label.
            NewRankedMatch(p);
            Assert.Equal(coins - price, account.data.coins);
            Assert.Equal(coins - price, Account(p.server.state, account.userId).details.coins);
            Assert.Equal(GameType.Ranked, status.game.type);
            Assert.Contains("text=\"نوبت توئه\"", p.Type($"show {Status}/roundListUI/roundListView"));
            // The energy button makes a second ranked game at the cost of one energy, so the
            // client now holds two games.
            Tap(p, $"{Menu}/selectGameTypeUI/energyRankedMatchButton/button");
            Assert.True(p.Until(() => p.Service<IGameHelperService>().games.Length == 2 && account.data.energies == energies - 1));

            // Only the client's balances are lowered here. The run-out dialogs open, and the
            // server still holds just the two games made before.
            account.data.coins = price - 1;
            account.data.energies = 0;
            Tap(p, $"{Menu}/selectGameTypeUI/coinsRankedMatchButton/button");
            Assert.True(p.Until(() => DialogBoxManager.current.GetComponentInChildren<RunOutOfCoinDialogBox>()));
            Tap(p, $"{Menu}/selectGameTypeUI/energyRankedMatchButton/button");
            Assert.True(p.Until(() => DialogBoxManager.current.GetComponentInChildren<RunOutOfEnergyDialogBox>()));
            lock (p.server.state) Assert.Equal(2, p.server.state.games.Count);

            Home(p);
            var mine = p.Type($"show {Menu}/currentUserTurnGameListView");
            // The count of item clones is the split count minus one: two games wait on my turn.
            Assert.Equal(2, mine.Split("CurrentUserTurnGameItemView(Clone)").Length - 1);
        }

        [Fact]
        public void ATurnPicksAnOfferedCategoryOrChangesThemForCoins_AnswersThreeQuestions_AndSendsTheResults()
        {
            using var p = new Player();
            var s = p.server.state;
            FourChoiceOnly(s);
            var id = Ready(p, s);
            NewRankedMatch(p);
            var account = p.Service<IAccountService>();
            var coins = account.data.coins;

            Tap(p, Play);
            // Three categories are offered. Changing them costs 10 coins, deals a different set,
            // and the server's round 0 holds the same new set.
            Assert.True(p.Until(() => status.selectGameCategoryUI.isOpen));
            var offered = status.game.GetLatestRound().categories.ToArray();
            Assert.Equal(3, p.Type($"show {Status}/selectGameCategoryUI").Split("categoryCardPrefab(Clone)").Length - 1);
            Tap(p, $"{Status}/selectGameCategoryUI/changeCategoriesButton");
            Assert.True(p.Until(() => account.data.coins == coins - 10));
            Assert.NotEqual(offered, status.game.GetLatestRound().categories.ToArray());
            lock (s) Assert.Equal(status.game.GetLatestRound().categories, s.games[status.game.id].rounds[0].categories);

            var timer = status.questionUI.SelectCategory.Timer;
            Answer(p, () =>
            {
                // The hint marks two wrong options. Extra time adds at least 9 seconds to the
                // timer text.
                Tap(p, $"{Status}/questionUI/SelectCategory/Hint/Button");
                Assert.Equal(2, status.questionUI.SelectCategory.Multichoice.Options.Count(o => o.Selected && !o.IsAnswer));
                var seconds = int.Parse(timer.Text.text);
                Tap(p, $"{Status}/questionUI/SelectCategory/Timer/ExtraTimeButton");
                Assert.True(int.Parse(timer.Text.text) >= seconds + 9);
                // The three spends total 35 (10 + 15 + 10) off the starting balance, and the
                // server's balance is polled until it matches.
                Assert.Equal(coins - 10 - 15 - 10, account.data.coins);
                Assert.True(p.Until(() => Account(s, id).details.coins == account.data.coins));
            }, true, false, true);
            lock (s)
            {
                // The server keeps one turn for this user, finished, with right, wrong, right. The
                // screen then shows 2 points and the opponent's turn.
                var turn = s.games[status.game.id].gameRounds.Single(t => t.userId == id);
                Assert.True(turn.finished);
                Assert.Equal(new[] { true, false, true }, turn.gameRoundDetails.Select(d => d.rightAnswered == true));
            }
            Assert.Equal("2", status.currentUserInfoView.pointsText.text);
            Assert.Contains("text=\"نوبت حریفه\"", p.Type($"show {Status}/roundListUI/roundListView"));
        }

        [Fact]
        public void TheSecondPlayerJoinsAndTurnsAlternateToTheEnd_BothSeeTheResultAndReward_TheWinnerLevelsUp()
        {
            using var p1 = new Player();
            using var p2 = new Player(p1);
            var s = p1.server.state;
            // A single round means the second player's turn ends the game.
            lock (s) s.data.match.rounds = 1;
            var (_, second) = Matched(p1, p2);
            Assert.Equal(StatusButton.Mode.Play, status.roundListUI.statusButton.mode);

            // Setting experience to one below level 1's capacity makes any experience gained in
            // the win raise the second player to level 2.
            lock (s) s.accounts[second].details.experience = s.data.levels.First(l => l.id == 1).capacity - 1;
            Home(p2);
            Tap(p2, $"{Menu}/currentUserTurnGameListView/content/CurrentUserTurnGameItemView(Clone)/button");
            Tap(p2, Play);
            // Three right against the first player's two wins the game.
            Answer(p2, true, true, true);
            var reward = status.rewardUI;
            // The popup's texts are read only after its progress animation ends.
            Assert.True(p2.Until(() => reward.isOpen && !reward.wonPopup.playingProgressAnimation));
            Assert.Equal(Sysavan.Presentation.HomePage.Home.GameReward.GameRewardType.Won, reward.rewardType);
            // The won popup shows +9 coins, +20 score and a new level of 2. After OK, both client
            // and server hold level 2 and the game is `Finished`.
            Assert.Equal(("+9", "+20", 2), (reward.wonPopup.coinsText.text, reward.wonPopup.scoreText.text, reward.wonPopup.experienceBar.newLevel));
            Tap(p2, $"{Status}/rewardUI/wonPopup/OkButton");
            Assert.True(p2.Until(() => !reward.isOpen));
            Assert.Equal(2, p2.Service<IAccountService>().data.level);
            lock (s) Assert.Equal((2, GameState.Finished), (s.accounts[second].details.level, s.games[status.game.id].gameState));

            Home(p1);
            Tap(p1, $"{Menu}/finishedGameListView/content/FinishedGameItemView(Clone)/button");
            Assert.True(p1.Until(() => status.rewardUI.isOpen));
            // The first player opens the finished game and sees the lost popup with +2 coins, 0
            // score and +7 experience.
            Assert.Equal(("+2", "0", "+7"), (status.rewardUI.lostPopup.coinsText.text, status.rewardUI.lostPopup.scoreText.text, status.rewardUI.lostPopup.experienceText.text));
            Assert.Contains("text=\"باختی\"", p1.Type($"show {Status}/roundListUI/statusButton"));
        }

        [Fact]
        public void TappingAnAnswerCircleOfAPlayedRoundShowsItsQuestionWithMyAnswer()
        {
            using var p = new Player();
            FourChoiceOnly(p.server.state);
            Ready(p, p.server.state);
            NewRankedMatch(p);
            Tap(p, Play);
            Answer(p, true, false, true);
            Newtonsoft.Json.Linq.JArray questions;
            // The questions the server dealt for round one are parsed from its stored JSON, so the
            // review text can be matched per question.
            lock (p.server.state) questions = Newtonsoft.Json.Linq.JArray.Parse(p.server.state.matches[status.game.id].questions[GameRoundNumber.One]);
            const string circles = Status + "/roundListUI/roundListView/roundItemView(Clone)/leftPlaceholder/answerResultTurnStateView(Clone)";
            var ui = status.questionUI;
            // The first circle was a right answer and should show `Win`. The second was wrong and
            // should show `Lose`.
            foreach (var (circle, i, right) in new[] { ("first", 0, true), ("second", 1, false) })
            {
                Tap(p, $"{circles}/{circle}/answerResultIndicator(Clone)");
                Assert.True(p.Until(() => ui.isOpen && ui.viewMode == QuestionViewMode.View));
                var view = p.Type($"show {Status}/questionUI/ViewController");
                Assert.Contains($"text=\"{questions[i]["question"]}\"", view);
                Assert.Equal((right, !right), (ui.ViewController.Win.activeSelf, ui.ViewController.Lose.activeSelf));
                p.Type("key escape");
                Assert.True(p.Until(() => !ui.isOpen));
            }
        }

        [Fact]
        public void AFriendlyRequestFromACardOrAsARematchIsRejectedAcceptedOrBlocked_AcceptingStartsAGameForBoth_TheDailyCountIsKept()
        {
            using var p1 = new Player();
            using var p2 = new Player(p1);
            var s = p1.server.state;
            var first = Ready(p1, s);
            var name1 = p1.Service<IAccountService>().data.displayName;
            var second = Ready(p2, s);
            var name2 = p2.Service<IAccountService>().data.displayName;
            // The same request runs twice: first rejected, then accepted. Only the accept starts a
            // game.
            foreach (var answer in new[] { "rejectButton", "acceptButton" })
            {
                Home(p2);
                RequestFriendlyGame(p2, name1);
                // Sending the request closes the user dialog on the requester's side.
                Assert.True(p2.Until(() => !DialogBoxManager.current.GetComponentInChildren<UserDialogBox>()));
                Home(p1);
                Assert.True(p1.Until(() => DialogBoxManager.current.GetComponentInChildren<RequestFriendlyGameDialogBox>()));
                Assert.Contains($"text=\"{name2}\"", p1.Type("show DialogBoxManager/RequestFriendlyGameDialogBox"));
                // Cancelling puts the request at the end of the queue, and the next one (here the same) is asked.
                var asked = DialogBoxManager.current.GetComponentInChildren<RequestFriendlyGameDialogBox>();
                Tap(p1, "DialogBoxManager/RequestFriendlyGameDialogBox/cancelButton");
                // Cancelling re-queues the request, and a new dialog instance for the same request
                // appears.
                Assert.True(p1.Until(() => DialogBoxManager.current.GetComponentInChildren<RequestFriendlyGameDialogBox>() is var next && next && next != asked));
                Tap(p1, "DialogBoxManager/RequestFriendlyGameDialogBox/" + answer);
                Assert.True(p1.Until(() => !DialogBoxManager.current.GetComponentInChildren<RequestFriendlyGameDialogBox>()));
            }
            // Accepting opens the new friendly game for the first player, with the requester as
            // competitor and the first player to play.
            Assert.True(p1.Until(() => status.isOpen && status.game != null));
            Assert.Equal((GameType.Friendly, second, StatusButton.Mode.Play),
                (status.game.type, status.game.GetCompetitor(first).id, status.roundListUI.statusButton.mode));
            var gameId = status.game.id;

            Home(p2);
            Assert.Contains("CompetitorUserTurnGameItemView(Clone)", p2.Type($"show {Menu}/competitorUserTurnGameListView"));
            // Each request spent one of the daily friendly games, so two are gone: one for the
            // reject and one for the accept. Client and server agree on the count.
            lock (s) Assert.Equal(s.data.settings.dailyFriendlyGameCount - 2, s.accounts[second].details.friendlyGameCount);
            Assert.Equal(s.data.settings.dailyFriendlyGameCount - 2, p2.Service<IGameHelperService>().numberOfFriendlyGamesLeftPerDay);
            RequestFriendlyGame(p2, name1);
            // A third request to the same user is refused with a message box while their game is
            // still going.
            Assert.True(p2.Until(() => p2.messageBox));
            Assert.Contains("یک بازی تمام نشده با این کاربر داری", p2.Type("show DialogBoxManager"));

            // The game ends (the first player's time runs out); the second asks for a rematch from it; the first blocks that.
            lock (s) s.games[gameId].turnStartedDate = GameServer.State.Now.AddHours(-13);
            Assert.True(p2.Until(() => { lock (s) return s.games[gameId].gameState != GameState.Playing; }));
            Home(p2);
            Tap(p2, $"{Menu}/finishedGameListView/content/FinishedGameItemView(Clone)/button");
            Assert.True(p2.Until(() => status.isOpen && status.roundListUI.statusButton.mode == StatusButton.Mode.Won));
            // The rematch button sends a new friendly request, the third, and the count drops
            // again.
            Tap(p2, $"{Status}/roundListUI/statusButton/friendlyGameButtonView");
            lock (s) Assert.Equal(s.data.settings.dailyFriendlyGameCount - 3, s.accounts[second].details.friendlyGameCount);
            Home(p1);
            Assert.True(p1.Until(() => DialogBoxManager.current.GetComponentInChildren<RequestFriendlyGameDialogBox>()));
            Tap(p1, "DialogBoxManager/RequestFriendlyGameDialogBox/blockButton");
            // Blocking the rematch stores the requester on the first player's server account.
            Assert.True(p1.Until(() => { lock (s) return s.accounts[first].blockedRequesters.Contains(second); }));
        }

        [Fact]
        public void WhenTheTurnTimeRunsOutTheServerEndsTheGame_TheLateLosesAndTheOtherWins()
        {
            using var p1 = new Player();
            using var p2 = new Player(p1);
            var s = p1.server.state;
            var (first, second) = Matched(p1, p2);
            int coins1, coins2;
            // Balances are taken before the timeout so the settlement can be measured.
            lock (s) (coins1, coins2) = (s.accounts[first].details.coins, s.accounts[second].details.coins);
            Tap(p2, Play);
            Assert.True(p2.Until(() => status.questionUI.isOpen && status.questionUI.viewMode == QuestionViewMode.Tutorial));
            Tap(p2, $"{Status}/questionUI/Tutorial/OkButton");
            Assert.True(p2.Until(() => status.getReadyUI.isOpen));
            // Backdating the turn start by 13 hours while the second player waits at get ready
            // makes the server end the game during their turn.
            lock (s) s.games[status.game.id].turnStartedDate = GameServer.State.Now.AddHours(-13);
            Assert.True(p2.Until(() => p2.messageBox && !status.getReadyUI.isOpen));
            Assert.Contains("زمانت تموم شد", p2.Type("show DialogBoxManager"));
            Assert.True(p2.Until(() => status.game.state == GameState.SecondPlayerTimeIsUp));
            // The first player gains 2 × 3 = 6 coins and the late second player loses 5.
            lock (s) Assert.Equal((coins1 + 2 * 3, coins2 - 5), (s.accounts[first].details.coins, s.accounts[second].details.coins));

            Home(p1);
            // The first player's finished game list shows it as won.
            Assert.Contains("text=\"بردی\"", p1.Type($"show {Menu}/finishedGameListView"));
        }

        [Fact]
        public void TheOpponentsProfileOpensFromTheGameStatus()
        {
            using var p1 = new Player();
            using var p2 = new Player(p1);
            var (first, _) = Matched(p1, p2);
            // The competitor's avatar opens a profile dialog whose user id is the first player's.
            Tap(p2, $"{Status}/competitorUserInfoView/avatarViewButton");
            Assert.True(p2.Until(() => DialogBoxManager.current.GetComponentInChildren<ProfileDialogBox>()));
            var stats = DialogBoxManager.current.GetComponentInChildren<ProfileDialogBox>().statsUI;
            Assert.Equal(first.ToString(), stats.UserIdText.text);
        }
    }
}
