/*
 * Plays the first-run tutorial and the questions' mini-game tutorials through a Player harness.
 * The helpers tap scene paths, retrying until the object takes the tap, and wait for a named step
 * to run with the screen dimmed and its text box shown. The server's question data is swapped
 * under its lock so only chosen categories are offered. FirstRun must come before FirstMatch,
 * which expects the four-choice data and the first step that FirstRun leads to. The tests check
 * the segment the director starts in, that the back key leaves a step running, and that each
 * question tutorial shows once per category across restarts. They also check that completing the
 * tutorial pays its coins once, on client and server alike.
 */
using System.Linq;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Tutorials;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.HomePage;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.HomePage.Dialogs.DailyRewardDialog;
using Sysavan.Presentation.HomePage.Home.GameMenu;
using Sysavan.Presentation.HomePage.Home.GameStatus;
using Sysavan.Presentation.HomePage.Home.GetReady;
using Sysavan.Presentation.HomePage.Home.Questions;
using Sysavan.Presentation.HomePage.Tutorials;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Xunit;

namespace Sysavan.Tests
{
    // The first-run guided games (the home tab's tutorial director) and the questions' mini-game tutorials.
    [Collection("PersistentDataPath")]
    public class TutorialTests
    {
        /// <summary>
        /// Menu is the game menu's scene path and Status the game status UI beneath it; taps below
        /// are written relative to them.
        /// </summary>
        const string Menu = "HomePageUI/pageNavigation/newPageFrame/homeUI/gameMenuUI", Status = Menu + "/gameStatusUI";

        /// <summary>
        /// These getters are read afresh each time, so after a Boot they reach the objects of the
        /// new run; current is null while no TutorialManager instance exists.
        /// </summary>
        static GameMenuUI menu => HomePageUI.current.homeUI.gameMenuUI;
        static GameStatusUI status => menu.gameStatusUI;
        static Tutorial current => TutorialManager.instance ? TutorialManager.instance.currentTutorial : null;

        /// <summary>
        /// Walks up the parents and joins names with "/": a "button" under "shop" under "ShopUI"
        /// gives "ShopUI/shop/button", the form click paths take.
        /// </summary>
        static string PathOf(UnityEngine.Component c) => c.transform.parent ? PathOf(c.transform.parent) + "/" + c.name : c.name;

        // The server offers only four-choice categories (0–16) from its question data.
        static void FourChoiceOnly(GameServer.State s)
        {
            // Keys above 16 are removed under the state's lock; ToList copies them first because
            // removing from the dictionary while enumerating its keys would fail.
            lock (s)
                foreach (var category in s.data.questions.Keys.Where(c => (int) c > 16).ToList())
                    s.data.questions.Remove(category);
        }

        // A tap as a player makes it, once the object takes taps (pages and bars slide in first).
        static void Tap(Player p, string path)
        {
            var said = "";
            // Retries the click until the reply contains no "error", within Until's limit of 10;
            // said keeps the last reply for the failure message.
            Assert.True(p.Until(() => !(said = p.Type("click " + path)).Contains("error"), 10), said);
            // A condition that never holds makes Until just let the app run 0.1 longer before the
            // next step.
            p.Until(() => false, 0.1);
        }

        // The step `id` plays: the screen dimmed and its text box up (a step's text box is `textbox` unless named).
        static void Step(Player p, string id, string textbox = "textbox")
        {
            // Waits for the named step to be current and running with its dim fully dimmed; on
            // timeout the message names whatever step is current instead.
            Assert.True(p.Until(() => current && current.id == id && current.status == TutorialStatus.Running
                                      && ((StandardTutorial) current).dim.status == DimStatus.Dimmed), id + " not playing: " + current?.id + " " + current?.status);
            // The text box is the tutorial object's child found by name.
            Assert.True(p.Until(() => current.transform.Find(textbox).gameObject.activeSelf), id + " shows no text box");
        }

        // A new guest at home, past the invite code and daily reward dialogs, where the tutorial starts.
        static void FirstRun(Player p)
        {
            // Only four-choice categories are offered before the account exists, so the first
            // match's question is the Multichoice game that FirstMatch answers.
            FourChoiceOnly(p.server.state);
            p.NewGame();
            // The invite code dialog comes first and is cancelled; the daily reward dialog follows
            // and is claimed, after which the tutorial starts.
            Assert.True(p.Until(() => DialogBoxManager.current.GetComponentInChildren<RedeemInviterCodeDialogBox>()));
            Tap(p, "DialogBoxManager/RedeemInviterCodeDialogBox/cancelButton");
            Assert.True(p.Until(() => DialogBoxManager.current.GetComponentInChildren<DailyRewardDialogBox>()));
            Tap(p, "DialogBoxManager/DailyRewardDialogBox/claimButton");
        }

        // Segment one through the first match: new game, a ranked match, play, a category (after the step's text, a tap on
        // the dimmed screen), the question tutorial's OK, get ready and three answers, an answer circle, back home.
        static void FirstMatch(Player p)
        {
            Step(p, "GameMenuUI_NewGame_Tutorial");
            Assert.Equal(TutorialSegment.SegmentOne, TutorialDirector.instance.tutorialSegment);
            Tap(p, $"{Menu}/newGameButton");
            Step(p, "SelectGameTypeUI_RankedMatch_Tutorial");
            Tap(p, $"{Menu}/selectGameTypeUI/energyRankedMatchButton/button");
            Step(p, "GameStatusUI_Play_Tutorial");
            Tap(p, $"{Status}/roundListUI/statusButton/button");
            Step(p, "SelectGameCategoryUI_Tutorials");
            // The category step's own button is tapped first, then the category card behind the
            // dimmed screen.
            Tap(p, "TutorialManager/SelectGameCategoryUI_Tutorials/button");
            Tap(p, $"{Status}/selectGameCategoryUI/categoryCardContainer/categoryCardPrefab(Clone)/button");
            var ui = status.questionUI;
            // Meeting the category for the first time opens the question in Tutorial mode, which
            // its OK button closes.
            Assert.True(p.Until(() => ui.isOpen && ui.viewMode == QuestionViewMode.Tutorial));
            Tap(p, $"{Status}/questionUI/Tutorial/OkButton");
            var game = ui.SelectCategory.Multichoice;
            // Three questions: each either starts at once or waits at get ready, which is then
            // tapped; the option whose IsAnswer is set is tapped by its object name.
            for (var i = 0; i < 3; i++)
            {
                Assert.True(p.Until(() => game.IsGameRun || status.getReadyUI.getReadyStatus == GetReadyStatus.Waiting));
                if (!game.IsGameRun) Tap(p, $"{Status}/getReadyUI");
                Assert.True(p.Until(() => game.IsGameRun));
                Tap(p, $"{Status}/questionUI/SelectCategory/Multichoice/{game.Options.First(o => o.IsAnswer).name}");
            }
            Step(p, "GameStatusUI_ViewAnswers_Tutorial");
            // Tapping the round's first answer indicator opens the question in View mode.
            Tap(p, $"{Status}/roundListUI/roundListView/roundItemView(Clone)/leftPlaceholder/answerResultTurnStateView(Clone)/first/answerResultIndicator(Clone)");
            Assert.True(p.Until(() => ui.isOpen && ui.viewMode == QuestionViewMode.View));
            // Back twice: first to the game status, where the back-to-menu step plays, then to the
            // menu and the second new game step.
            Tap(p, "HomePageUI/header/backButton");
            Step(p, "GameStatusUI_BackToGameMenuUI_Tutorial");
            Tap(p, "HomePageUI/header/backButton");
            Step(p, "GameMenuUI_SecondNewGame_Tutorial");
        }

        [Fact]
        public void ANewAccountIsLedByTheDimmedScreenAndTextBoxesToTheRankedMatchAndThroughTheFirstMatch()
        {
            using var p = new Player();
            FirstRun(p);
            Step(p, "GameMenuUI_NewGame_Tutorial");
            // "show" dumps the step; the dump holds the step's text and a white dim colour at 0.6
            // alpha.
            var shown = p.Type("show TutorialManager/GameMenuUI_NewGame_Tutorial");
            Assert.Contains("text=\"برای اولین بازیت روی «بازی جدید» بزن.\"", shown);
            Assert.Contains("color=RGBA(1.000, 1.000, 1.000, 0.600)", shown);
            FirstMatch(p);
            // After the first match the menu is open, and the game status and game type selection
            // are both closed.
            Assert.True(menu.isOpen && !status.isOpen && !menu.selectGameTypeUI.isOpen);
        }

        // The server offers only the categories kept from its question data as the test began.
        static void Offer(GameServer.State s, System.Collections.Generic.Dictionary<Category, Newtonsoft.Json.Linq.JArray> all, System.Func<Category, bool> kept)
        {
            // all is the dictionary captured when the test began; Offer assigns a new filtered
            // dictionary instead of editing it, so all keeps every category for later calls.
            lock (s) s.data.questions = all.Where(q => kept(q.Key)).ToDictionary(q => q.Key, q => q.Value);
        }

        // A ranked match from home and "play" (one offered category is taken at once); then the question's tutorial or get ready.
        static void PlayNewMatch(Player p)
        {
            // Home and an open menu are awaited first so the taps below find their objects.
            Assert.True(p.AtHome() && p.Until(() => HomePageUI.current && menu.isOpen));
            Tap(p, $"{Menu}/newGameButton");
            Tap(p, $"{Menu}/selectGameTypeUI/energyRankedMatchButton/button");
            Assert.True(p.Until(() => status.isOpen && status.game != null));
            Tap(p, $"{Status}/roundListUI/statusButton/button");
            var ui = status.questionUI;
            // && binds tighter than ||: the wait ends when the question opens in Tutorial mode or
            // when get ready is waiting.
            Assert.True(p.Until(() => ui.isOpen && ui.viewMode == QuestionViewMode.Tutorial || status.getReadyUI.getReadyStatus == GetReadyStatus.Waiting));
        }

        [Fact]
        public void AQuestionTypeMetForTheFirstTimeShowsItsMiniGameTutorialOnce_EvenAfterARestart()
        {
            using var p = new Player();
            var s = p.server.state;
            var all = s.data.questions;
            // Only Maximum is offered, so the first match's question is of that type.
            Offer(s, all, c => c == Category.Maximum);
            p.NewGame();
            var me = p.Service<IAccountService>().userId;
            lock (s)
            {
                // Marking the tutorial completed, the first game played and today's daily reward
                // taken keeps the first-run tutorial and its dialogs away after the Boot.
                s.accounts[me].details.tutorialCompleted = s.accounts[me].details.firstGamePlayed = true;
                s.accounts[me].dailyRewardDate = GameServer.State.Now.Date;
            }
            p.Boot();
            PlayNewMatch(p);
            Assert.Equal(QuestionViewMode.Tutorial, status.questionUI.viewMode);
            Assert.Contains("text=\"تصویری را که بیشتر از همه تکرار شده پیدا کن.\"", p.Type($"show {Status}/questionUI/Tutorial"));
            Tap(p, $"{Status}/questionUI/Tutorial/OkButton");
            Assert.True(p.Until(() => !status.questionUI.isOpen && status.getReadyUI.getReadyStatus == GetReadyStatus.Waiting));
            var tutorials = p.Service<ITutorialService>();
            // Seeing Maximum's tutorial records that category only; Dissimilar is still unseen.
            Assert.True(tutorials.IsSeenQuestionTutorial(Category.Maximum) && tutorials.IsSeenQuestionTutorial(Category.Dissimilar) == false);

            // After a restart, with only Dissimilar offered, that category's tutorial shows.
            Offer(s, all, c => c == Category.Dissimilar);
            p.Boot();
            PlayNewMatch(p);
            Assert.Equal(QuestionViewMode.Tutorial, status.questionUI.viewMode);
            Assert.Contains("text=\"تصویری را که با بقیه فرق دارد پیدا کن.\"", p.Type($"show {Status}/questionUI/Tutorial"));

            // Back to Maximum after another restart, the question goes straight to get ready with
            // the question UI closed, so the seen record survived the restart.
            Offer(s, all, c => c == Category.Maximum);
            p.Boot();
            PlayNewMatch(p);
            Assert.True(status.getReadyUI.getReadyStatus == GetReadyStatus.Waiting && !status.questionUI.isOpen);
        }

        // Started again after the first game, still short of the end: segment two resumes at the shop. Completing pays the
        // settings' reward once; the server refuses a second completion and the coins stay.
        [Fact]
        public void PastTheFirstGameTheTutorialResumesAtTheShop_ItsCompletionIsPaidOnce()
        {
            using var p = new Player();
            var s = p.server.state;
            p.NewGame();
            var account = p.Service<IAccountService>();
            var me = account.userId;
            lock (s)
            {
                // The first game counts as played but the tutorial is not completed, so the
                // director resumes in segment two at the shop step.
                s.accounts[me].details.firstGamePlayed = true;
                s.accounts[me].dailyRewardDate = GameServer.State.Now.Date;
            }
            p.Boot();
            Step(p, "GameMenuUI_NavigateToShop_Tutorial");
            Assert.Equal(TutorialSegment.SegmentTwo, TutorialDirector.instance.tutorialSegment);

            account = p.Service<IAccountService>();
            // The reward comes from the server settings; coins are read under the lock before
            // either completion.
            int coins, reward = s.data.settings.completingTutorialCoinsReward;
            lock (s) coins = s.accounts[me].details.coins;
            ServiceResponse first = null, second = null;
            // Run drives each call to its end, so the second call starts only after the first has
            // been answered.
            p.Run(account.CompleteTutorial(r => first = r));
            p.Run(account.CompleteTutorial(r => second = r));
            Assert.True(first.isSucceeded && account.data.isTutorialCompleted);
            // The second completion is refused as AlreadyDone, and the server's coins rose by the
            // reward only once.
            Assert.Equal((false, ApiResultCode.AlreadyDone), (second.isSucceeded, second.resultCode));
            lock (s) Assert.Equal((true, coins + reward), (s.accounts[me].details.tutorialCompleted, s.accounts[me].details.coins));
        }

        [Fact]
        public void TheBackKeyIsIgnoredWhileTheTutorialPlays()
        {
            using var p = new Player();
            FirstRun(p);
            Step(p, "GameMenuUI_NewGame_Tutorial");
            Tap(p, $"{Menu}/newGameButton");
            Step(p, "SelectGameTypeUI_RankedMatch_Tutorial");
            // Escape is sent while the game type step plays; after a wait of 0.5 the selection is
            // still open, the director still plays and the step still runs.
            p.Type("key escape");
            p.Until(() => false, 0.5);
            Assert.True(menu.selectGameTypeUI.isOpen && TutorialDirector.instance.isPlaying);
            Assert.Equal(TutorialStatus.Running, current.status);
        }

        [Fact]
        public void TheSecondRankedMatchTutorialThenTheShopsFreeCoinsCompleteTheTutorial_ItDoesNotPlayAgain()
        {
            using var p = new Player();
            var s = p.server.state;
            FirstRun(p);
            FirstMatch(p);
            Tap(p, $"{Menu}/newGameButton");
            // This step opens on its energies header text box rather than the default one.
            Step(p, "SelectGameTypeUI_SecondRankedMatch_Tutorial", "energiesHeaderTextbox");
            Tap(p, "TutorialManager/SelectGameTypeUI_SecondRankedMatch_Tutorial/button");
            // The step's own button swaps the energies text box for the ranked match one.
            Assert.True(p.Until(() => current.transform.Find("rankedMatchTextbox").gameObject.activeSelf && !current.transform.Find("energiesHeaderTextbox").gameObject.activeSelf));
            Tap(p, $"{Menu}/selectGameTypeUI/energyRankedMatchButton/button");
            // Starting the second ranked match completes this step as the status opens.
            Assert.True(p.Until(() => status.isOpen && current.status == TutorialStatus.Completed));
            Tap(p, "HomePageUI/header/backButton");
            Assert.True(p.Until(() => !status.isOpen && menu.selectGameTypeUI.isOpen));
            Tap(p, "HomePageUI/header/backButton");
            // The general step opens on the coins header text box; its button moves on to the
            // display name text box.
            Step(p, "GameMenuUI_General_Tutorial", "coinsHeaderTextbox");
            Tap(p, "TutorialManager/GameMenuUI_General_Tutorial/button");
            Assert.True(p.Until(() => current.transform.Find("changeDisplayNameTextbox").gameObject.activeSelf));
            Tap(p, $"{Menu}/userInfoView/displayNameButton");
            Assert.True(p.Until(() => menu.changeDisplayNameUI.isOpen));
            Tap(p, "HomePageUI/header/backButton");
            Step(p, "GameMenuUI_Avatar_Tutorial");
            Tap(p, $"{Menu}/userInfoView/avatarViewButton");
            Assert.True(p.Until(() => menu.avatarShopUI.isOpen));
            Tap(p, "HomePageUI/header/backButton");
            Step(p, "GameMenuUI_NavigateToShop_Tutorial");
            Tap(p, "HomePageUI/bottomNavigation/shop");
            Step(p, "ShopUI_Purchase_Tutorial");
            var account = p.Service<IAccountService>();
            // Coins are read before the tap so the reward can be checked as an exact sum.
            int coins = account.data.coins, reward = s.data.settings.completingTutorialCoinsReward;
            // The purchase step targets exactly one button, the free coins, and its pointer aims
            // at that button's RectTransform; the tap uses the path PathOf builds.
            var free = ((SimpleTutorial) current).targetButtons.Single();
            Assert.Equal(free.GetComponent<UnityEngine.RectTransform>(), ((SimpleTutorial) current).pointerTarget);
            Tap(p, PathOf(free));
            Step(p, "ShopUI_NavigateToGameMenuUI_Tutorial");
            // Completing the tutorial paid the settings' reward once, and client and server agree
            // on the flag and the coins.
            Assert.True(account.data.isTutorialCompleted);
            Assert.Equal(coins + reward, account.data.coins);
            lock (s) Assert.Equal((true, coins + reward), (s.accounts[account.userId].details.tutorialCompleted, s.accounts[account.userId].details.coins));
            Tap(p, "HomePageUI/bottomNavigation/home");
            Step(p, "GameMenuUI_FAQ_Tutorial");
            Tap(p, "TutorialManager/GameMenuUI_FAQ_Tutorial/button");
            // The FAQ step's button ends the director and hides the step.
            Assert.True(p.Until(() => !TutorialDirector.instance.isPlaying && !current.gameObject.activeSelf));

            // After a restart the home opens, and after a further wait of 1 no tutorial plays,
            // none is current and none is active.
            p.Boot();
            Assert.True(p.AtHome() && p.Until(() => HomePageUI.current && menu.isOpen));
            p.Until(() => false, 1);
            Assert.False(TutorialDirector.instance.isPlaying);
            Assert.Null(TutorialManager.instance.currentTutorial);
            Assert.DoesNotContain(TutorialManager.instance.tutorials, t => t.gameObject.activeSelf);
        }
    }
}
