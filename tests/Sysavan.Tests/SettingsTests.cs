/*
 * Drives the settings tab through the game's command console and checks both the UI and the
 * in-process server's state. Each test makes a Player with a server, and Open makes it a returning
 * player, boots to the home page and presses a settings button. Do runs a click, type, call, key
 * or show command and then one frame. Until waits for effects that arrive later, and Says waits
 * for a given message box and dismisses it. Where a test changes the server's state directly, it
 * locks that state object first.
 */
using System.Linq;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.HomePage;
using Sysavan.Presentation.HomePage.Settings;
using Sysavan.Presentation.Settings;
using Sysavan.Services;
using Sysavan.Services.Models.Account;
using Sysavan.Services.Infrastructure;
using UnityEngine;
using Xunit;

namespace Sysavan.Tests
{
    // The settings tab: account, sound, chat and notifications, reports, FAQ, quiz questions, rating.
    [Collection("PersistentDataPath")]
    public class SettingsTests
    {
        /// <summary>
        /// S and A are console path prefixes: S for the settings tab, and A for the account
        /// settings panel within it.
        /// </summary>
        const string S = "HomePageUI/settingsUI/", A = S + "accountSettingUI/";

        static SettingsUI settings => HomePageUI.current.settingsUI;

        /// <summary>
        /// Looks up the server's live account object for the client's current user id, so
        /// assertions read what the server holds now.
        /// </summary>
        static GameServer.Account Me(Player p) => p.server.state.accounts[p.Service<IAccountService>().userId];

        // A player who has played before (no first-run dialogs or tutorial) starts the game and presses a button of the settings tab.
        static void Open(Player p, string button, bool newGame = true)
        {
            // With newGame false, the existing data folder and account are reused; the tests use
            // this to check that settings outlast a restart.
            if (newGame)
            {
                p.NewGame();
                // Changes to the shared server state are made under a lock on it; the report test
                // locks the same object while reading gameHubConnections.
                lock (p.server.state)
                {
                    Me(p).details.tutorialCompleted = Me(p).details.firstGamePlayed = true;
                    // Marking the tutorial and first game done and setting today as the reward
                    // date makes the reboot below start as a returning player.
                    Me(p).dailyRewardDate = GameServer.State.Now.Date;
                }
            }
            // Boots again on the same data folder, now against the changed account.
            p.Boot();
            // Waits until the game menu is open and the bottom navigation accepts raycasts, so the
            // settings click can land.
            Assert.True(p.AtHome() && p.Until(() => HomePageUI.current && HomePageUI.current.homeUI.gameMenuUI.isOpen
                && HomePageUI.current.bottomNavigation.canvasGroup.blocksRaycasts));
            Do(p, "click HomePageUI/bottomNavigation/settings");
            // Waits for settings to be the active root page with no page transition running before
            // pressing the button.
            Assert.True(p.Until(() => HomePageUI.current.GetActiveRootPage() == settings && !HomePageUI.current.pageNavigation.isInTransition));
            // Console output containing "error" means the click did not reach the button.
            Assert.DoesNotContain("error", Do(p, "click " + S + button));
        }

        static void Says(Player p, string text)
        {
            // The expected text doubles as the assertion message, so a timeout names the dialog
            // that never came.
            Assert.True(p.Until(() => p.messageBox && p.messageBox.messageText.text == text), text);
            Do(p, "click DialogBoxManager/MessageBox/okButton");
            Assert.True(p.Until(() => !p.messageBox));
        }

        // One typed command, then a frame, as the player's console runs them.
        static string Do(Player p, string line)
        {
            var output = p.Type(line);
            // One frame lets the UI handle the command before the next one.
            EngineHost.Frame();
            return output;
        }

        static void Fill(Player p, string form, params string[] fieldAndTexts)
        {
            // Each entry is a field name and its text, appended to the form prefix, e.g.
            // "emailInputField x" becomes "type <form>emailInputField x".
            foreach (var fieldAndText in fieldAndTexts) Do(p, "type " + form + fieldAndText);
        }

        static void Back(Player p)
        {
            Do(p, "key escape");
            // Escape closes the top page; the 0.2 seconds let its closing finish.
            EngineHost.RunFor(0.2);
        }

        [Fact]
        public void GuestRegistersEmailChangesPasswordAndEmailAndLogsInWithThem()
        {
            using var p = new Player();
            Open(p, "accountButton");
            var manage = settings.accountSettingUI.manageAccountUI;
            Fill(p, A + "registerEmailUI/", "emailInputField h15@example.com", "passwordInputField 123456", "confirmPasswordInputField 123456");
            Do(p, "click " + A + "registerEmailUI/registerButton");
            // A successful registration switches to the manage-account panel, which shows the new
            // email.
            Assert.True(p.Until(() => manage.gameObject.activeInHierarchy && manage.emailText.text == "h15@example.com"));
            // The server account is no longer a guest and stores the chosen password.
            Assert.Equal(("h15@example.com", false, "123456"), (Me(p).details.email, Me(p).details.isGuest, Me(p).password));

            Do(p, "click " + A + "manageAccountUI/confirmEmailButton");
            Says(p, "کد فعال سازی به ایمیلت ارسال شد. به ایمیلت سر بزن و با زدن روی لینک، ایمیلت رو تایید کن");
            // Asking for confirmation makes the server store a confirmation code.
            Assert.NotNull(Me(p).emailConfirmationCode);

            Do(p, "click " + A + "manageAccountUI/changePasswordButton");
            Fill(p, A + "changePasswordUI/", "oldPasswordInputField 123456", "newPasswordInputField abcdefg", "confirmPasswordInputField abcdefg");
            Do(p, "click " + A + "changePasswordUI/applyButton");
            // The panel returns to manage-account and the server holds the new password.
            Assert.True(p.Until(() => manage.gameObject.activeInHierarchy && Me(p).password == "abcdefg"));

            Do(p, "click " + A + "manageAccountUI/changeEmailButton");
            Do(p, "type " + A + "changeEmailUI/emailInputField h15new@example.com");
            Do(p, "click " + A + "changeEmailUI/applyButton");
            Says(p, "ایمیلت عوض شد. حالا باید با ایمیل جدید وارد بازی بشی.");
            // After an email change the game goes back to the login scene, and the player logs in
            // with the new email and password.
            Assert.True(p.AtLogin());
            Do(p, "click AccountUI/loginAsRegisteredUserButton");
            Fill(p, "DialogBoxManager/LoginBox/", "loginEmailInputField h15new@example.com", "passwordInputField abcdefg");
            Do(p, "click DialogBoxManager/LoginBox/loginButton");
            Assert.True(p.AtHome());
            Assert.Equal("h15new@example.com", p.Service<IAccountService>().data.email);

            ServiceResponse<InviteCodeServiceOutput> invite = null;
            p.Run(p.Service<IAccountService>().GetInviteCode(r => invite = r));
            Assert.True(invite.isSucceeded && !string.IsNullOrEmpty(invite.output.code));
            // The invite code the service returns is the one the server holds for this account.
            Assert.Equal(Me(p).inviteCode, invite.output.code);
        }

        [Fact]
        public void MalformedEmailsShortMismatchedOrWrongPasswordsAndTakenEmailsGetTheirMessages()
        {
            using var p = new Player();
            lock (p.server.state)
            {
                // Another account holds the email first, so registering with it must be refused.
                var other = p.server.state.CreateAccount("other-device", false).details;
                (other.email, other.isGuest) = ("taken@example.com", false);
            }
            Open(p, "accountButton");
            const string R = A + "registerEmailUI/";
            // Rows are email, password, confirmation and expected message: a malformed email, a
            // short password, a mismatched confirmation, a taken email, then a valid row. The
            // valid row has a null message, so it registers and no dialog is waited for.
            foreach (var (email, password, confirm, message) in new[]
                     {
                         ("bad@", "123456", "123456", "ایمیلت رو درست وارد کن"), ("me@example.com", "123", "123", "کلمه عبور باید حداقل 6 حرف باشه"),
                         ("me@example.com", "123456", "12345", "تکرار کلمه عبور اشتباهه"), ("taken@example.com", "123456", "123456", "این ایمیل قبلا توسط کابر دیگه\u200Cای ثبت شده"),
                         ("me@example.com", "123456", "123456", null)
                     })
            {
                Fill(p, R, "emailInputField " + email, "passwordInputField " + password, "confirmPasswordInputField " + confirm);
                Do(p, $"click {R}registerButton");
                if (message != null) Says(p, message);
            }
            Assert.True(p.Until(() => settings.accountSettingUI.manageAccountUI.gameObject.activeInHierarchy));

            Do(p, "click " + A + "manageAccountUI/changePasswordButton");
            // First a wrong old password, then a new password equal to the old one; each gets its
            // own message.
            foreach (var (old, next, message) in new[] { ("654321", "abcdefg", "کلمه عبوری که وارد کردی اشتباهه"),
                         ("123456", "123456", "کلمه عبور جدیدت باید حداقل 6 حرف باشه  و با کلمه عبور قبلیت یکی نباشه") })
            {
                Fill(p, A + "changePasswordUI/", "oldPasswordInputField " + old, "newPasswordInputField " + next, "confirmPasswordInputField " + next);
                Do(p, $"click {A}changePasswordUI/applyButton");
                Says(p, message);
            }
            // Escape leaves the change-password panel for the manage-account panel.
            Back(p);
            Do(p, "click " + A + "manageAccountUI/changeEmailButton");
            // Tries the current email, a malformed one and a taken one, each refused with its
            // message.
            foreach (var (email, message) in new[] { ("me@example.com", "ایمیل جدیدی وارد کن"), ("me@example", "ایمیلت رو درست وارد کن"),
                         ("taken@example.com", "این ایمیل قبلا توسط کابر دیگه‌ای ثبت شده") })
            {
                Do(p, $"type {A}changeEmailUI/emailInputField {email}");
                Do(p, $"click {A}changeEmailUI/applyButton");
                Says(p, message);
            }
            // No refused change reached the server, so email and password are still the registered
            // ones.
            Assert.Equal(("me@example.com", "123456"), (Me(p).details.email, Me(p).password));
        }

        [Fact]
        public void MusicAndEffectsTurnedOffAreKeptAcrossStarts()
        {
            using var p = new Player();
            Open(p, "audioButton");
            // Each slider button click turns its channel off, which shows as volume 0 on its
            // AudioSource.
            Do(p, "click " + S + "audioSettingsUI/musicSliderButton/button");
            Do(p, "click " + S + "audioSettingsUI/sfxSliderButton/button");
            Assert.Equal((0f, 0f), (AudioPlayer.instance.musicAudioSource.volume, AudioPlayer.instance.sfxAudioSource.volume));
            Back(p);
            Assert.False(settings.audioSettingsUI.isOpen);

            // After a restart, both zero volumes are read back from the settings service and shown
            // as off.
            Open(p, "audioButton", newGame: false);
            var general = p.Service<SettingsService>().generalSettings;
            Assert.Equal((0f, 0f), (general.musicVolume, general.soundEffectVolume));
            Assert.True(p.Until(() => settings.audioSettingsUI.gameObject.activeInHierarchy));
            Assert.False(settings.audioSettingsUI.musicSliderButton.value || settings.audioSettingsUI.sfxSliderButton.value);
        }

        [Fact]
        public void ChatFriendlyGameAndNotificationSettingsAreSentAndShownOnTheNextStart()
        {
            using var p = new Player();
            Open(p, "chatButton");
            Do(p, "click " + S + "chatSettingsUI/chatStateSliderButton/button");
            // Sets the friendly-game dropdown to index 2, which the server records as
            // FriendlyGameRequest.Close.
            Do(p, "call " + S + "chatSettingsUI/friendlyGameStateSliderDropDown set_value 2");
            Do(p, "click " + S + "chatSettingsUI/notificationStateSliderButton/button");
            Assert.True(p.Until(() => !Me(p).details.chatEnabled && Me(p).details.friendlyGameRequest == FriendlyGameRequest.Close
                && !Me(p).details.notificationEnabled));

            Open(p, "chatButton", newGame: false);
            var chat = settings.chatSettingsUI;
            Assert.True(p.Until(() => chat.gameObject.activeInHierarchy));
            // The next start reads the three values back into the controls.
            Assert.Equal((false, 2, false), (chat.chatStateSliderButton.value, chat.friendlyGameStateSliderDropDown.value, chat.notificationStateSliderButton.value));
        }

        [Fact]
        public void ReportIsSentWithCooldownItsReplyRaisesTheCountersAndShowsThenItIsDeleted()
        {
            using var p = new Player();
            Open(p, "reportButton");
            const string V = S + "reportSettingsUI/viewerPanel/";
            var ui = settings.reportSettingsUI;
            Do(p, "click " + S + "reportSettingsUI/categoryPanel/Bug");
            Assert.True(p.Until(() => ui.viewerPanel.gameObject.activeInHierarchy));
            // A one-character report is refused with a message and nothing is listed.
            Do(p, $"type {V}reportSubmitInputField/inputField x");
            Do(p, $"click {V}reportSubmitInputField/submitButton");
            Says(p, "حداقل دو کاراکتر وارد کن");
            Do(p, $"type {V}reportSubmitInputField/inputField بازی کند است");
            Do(p, $"click {V}reportSubmitInputField/submitButton");
            // A sent report is listed, and the input stays locked while the cooldown runs.
            Assert.True(p.Until(() => ui.reportListViewContainer.childCount == 1 && !ui.reportSubmitInputField.interactable));
            Assert.True(p.Until(() => ui.cooldownTimerText.text.EndsWith("ثانیه تا ارسال گزارش بعدی")));
            // The console refuses typing into a non-interactable field, proving the lock.
            Assert.Contains("not interactable", Do(p, $"type {V}reportSubmitInputField/inputField دوباره"));
            var report = p.server.state.reports.Single();
            Assert.Equal((ReportType.Bug, "بازی کند است"), (report.type, report.description));

            Back(p);
            var userId = p.Service<IAccountService>().userId;
            // Waits for the server to see this user's game hub connection, so the reply can reach
            // the client.
            Assert.True(p.Until(() => { lock (p.server.state) return p.server.state.gameHubConnections.ContainsValue(userId); }));
            Assert.True(p.server.state.ReplyToReport(report.id, "درست شد"));
            var bug = ui.categoryMaps.Single(m => m.category == ReportType.Bug).unreadCounter;
            // The reply raises the unread counters on the fifth bottom navigation button, the
            // reports entry and the Bug category to 1 each.
            Assert.True(p.Until(() => HomePageUI.current.bottomNavigation.buttons[4].unreadCounter.intValue == 1
                && settings.reportsUnreadCounter.intValue == 1 && bug.intValue == 1));

            Do(p, "click " + S + "reportSettingsUI/categoryPanel/Bug");
            Assert.True(p.Until(() => ui.reportListViewContainer.GetComponentInChildren<ReportItemView>()?.replyText.text == "درست شد"));
            // Opening the category shows the reply, zeroes both counters and hides the category
            // badge.
            Assert.Equal((0, 0, false), (settings.reportsUnreadCounter.intValue, bug.intValue, bug.gameObject.activeSelf));
            Do(p, $"click {V}reportScrollRect/reportListViewContainer/reportItemViewPrefab(Clone)/deleteButton");
            Assert.True(p.Until(() => p.messageBox));
            // Confirming deletion removes the report from the list and from the server.
            Do(p, "click DialogBoxManager/MessageBox/yesButton");
            Assert.True(p.Until(() => ui.reportListViewContainer.childCount == 0 && p.server.state.reports.Count == 0));
        }

        [Fact]
        public void FaqTopicsOpenTheirQuestionsAndAnswersAndTheBackButtonClosesThemInTurn()
        {
            using var p = new Player();
            Open(p, "faqButton");
            const string F = S + "faqSettingsUI/";
            var faq = settings.faqSettingsUI;
            var topic = faq.faqs[0];
            // One topic item appears for each FAQ entry.
            Assert.True(p.Until(() => faq.topicListViewContainer.childCount == faq.faqs.Length));
            Do(p, $"click {F}topicListViewPanel/topicListViewContainer/topicItemViewPrefab(Clone)/button");
            Assert.True(faq.questionListViewPanel.activeInHierarchy && !faq.topicListViewPanel.activeInHierarchy);
            // Clicking the first topic lists its questions in order.
            Assert.Equal(topic.items.Select(i => i.question), faq.questionListViewContainer.GetComponentsInChildren<FAQItemView>().Select(v => v.titleText.text));
            Do(p, $"click {F}questionListViewPanel/questionListViewContainer/questionItemViewPrefab(Clone)/button");
            Assert.True(faq.questionViewer.gameObject.activeInHierarchy);
            Assert.Equal(topic.items[0].answer, faq.questionViewerText.text);

            // Each Back closes one level: the answer viewer, then the question list, then the FAQ
            // page itself.
            Back(p);
            Assert.True(faq.questionListViewPanel.activeInHierarchy && !faq.questionViewer.gameObject.activeInHierarchy);
            Back(p);
            Assert.True(faq.topicListViewPanel.activeInHierarchy);
            Back(p);
            Assert.False(faq.isOpen || faq.gameObject.activeSelf);
        }

        [Fact]
        public void QuestionIsSubmittedInAnAllowedCategoryAndListedWithItsReviewState()
        {
            using var p = new Player();
            Open(p, "createQuizButton");
            const string Q = S + "createQuizSettingsUI/", D = Q + "creatorPanel/quizDefinitionPanel/";
            var quiz = settings.createQuizSettingsUI;
            Do(p, $"click {Q}menuPanel/createMenuButton");
            var allowed = p.Service<IStartupService>().gameData.allowedSubmitQuestions;
            Assert.True(p.Until(() => quiz.categoryListViewContainer.childCount > 0));
            // One category item is listed for each category the startup game data allows.
            Assert.Equal(allowed.Length, quiz.categoryListViewContainer.childCount);
            Do(p, $"click {Q}creatorPanel/categoryListViewPanel/categoryListViewContainer/categoryItemViewPrefab(Clone)/button");
            Fill(p, D, "questionInputField پایتخت ایران کجاست؟", "choice1InputField تهران", "choice2InputField شیراز", "choice3InputField تبریز");
            Do(p, $"click {D}submitQuestionButton");
            // With the fourth choice empty, submission is refused with a message.
            Says(p, "همه فیلدها رو پر کن");
            Do(p, $"type {D}choice4InputField مشهد");
            Do(p, $"click {D}submitQuestionButton");
            Assert.True(p.Until(() => quiz.menuPanel.gameObject.activeInHierarchy && p.server.state.informativeGames.Count == 1));
            var game = p.server.state.informativeGames.Single().game;
            // The stored category's title matches the first listed category. The fourth input
            // becomes choiceD, and the answer is A, the first choice.
            Assert.Equal((quiz.GetComponentInChildren<CategoryItemView>(true).titleText.text, "پایتخت ایران کجاست؟", "مشهد", MultipleChoice.A),
                (p.Service<Sysavan.Presentation.CategoryDescriptor>().Get(game.category).title, game.question, game.choiceD, game.answerKey));

            // The server rejects the question with a reason, which the list and detail panel show.
            Assert.True(p.server.state.ReviewInformativeGame(game.id, false, "تکراری است"));
            Do(p, $"click {Q}menuPanel/viewMenuButton");
            Assert.True(p.Until(() => quiz.quizListViewContainer.childCount == 1));
            var item = quiz.quizListViewContainer.GetComponentInChildren<QuizItemView>();
            // The item's background comes from the sprite list indexed by its VerificationState.
            Assert.Same(item.statusBackgroundSprites[(int)VerificationState.Rejected], item.backgroundImage.sprite);
            Do(p, $"click {Q}viewerPanel/quizListViewPanel/quizListViewContainer/QuizItemView(Clone)/button");
            Assert.True(quiz.quizDetailPanel.gameObject.activeInHierarchy);
            Assert.Equal(("رد شده", "تکراری است"), (quiz.verificationStatusText.text, quiz.rejectedReasonText.text));
        }

        [Fact]
        public void RatingSendsStarsAndCommentAndFourOrMoreStarsOpenTheStorePage()
        {
            using var p = new Player();
            Open(p, "reviewButton");
            const string V = "DialogBoxManager/ReviewDialogBox/";
            Do(p, $"click {V}star2");
            Do(p, $"type {V}reviewInputField سوال‌ها تکراری‌اند");
            Do(p, $"click {V}submitButton");
            Assert.True(p.Until(() => p.server.state.ratings.Count == 1
                && !Sysavan.Core.Dialogs.DialogBoxManager.current.GetComponentInChildren<Sysavan.Presentation.HomePage.Dialogs.ReviewDialogBox>()));
            Assert.Equal(("سوال‌ها تکراری‌اند", false), (p.server.state.ratings[0].rate.description, p.server.state.ratings[0].rate.fiveStar));
            // Two stars send the rating without opening any URL.
            Assert.DoesNotContain("OpenURL", p.console.ToString());

            Do(p, "click " + S + "reviewButton");
            Do(p, $"click {V}star4");
            // At four stars the comment field is hidden.
            Assert.Contains("reviewInputField (inactive)", Do(p, "show " + V.TrimEnd('/')));
            Do(p, $"click {V}submitButton");
            // A four-star rating is sent and opens a store URL, seen through the console output.
            Assert.True(p.Until(() => p.server.state.ratings.Count == 2 && p.console.ToString().Contains("OpenURL: myket://comment?id=com.jaltelio.sysavan")));
            // Four stars still do not count as five.
            Assert.False(p.server.state.ratings[1].rate.fiveStar);
        }
    }
}
