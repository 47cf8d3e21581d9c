/*
 * Drives the group feature end to end against one in-process game server. Each test calls Start,
 * which creates this device's account and a second one, seeds groups while holding a lock on the
 * server's shared state, reboots the client and opens the group tab. This device's player then
 * acts through typed commands that retry until they succeed. The other accounts act through Act's
 * HTTP calls with their own tokens. Assertions check both what the UI shows, read through
 * shortcuts into HomePageUI.current, and the server's State. Chat event views are rebuilt as
 * events arrive, so steps that tap after a change look their target up again through a Func.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sysavan.Core.Attributes;
using Sysavan.Core.Dialogs;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.HomePage;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.HomePage.Groups;
using Sysavan.Presentation.HomePage.Groups.Browse.Search;
using Sysavan.Presentation.HomePage.Groups.Browse.Search.Profile;
using Sysavan.Presentation.HomePage.Groups.Group.Chat;
using Sysavan.Presentation.HomePage.Groups.Group.Chat.EventViews;
using Sysavan.Presentation.WebSocket;
using Sysavan.Services;
using TMPro;
using UnityEngine;
using Xunit;
using Account = GameServer.Account;
using Group = GameServer.Group;
using State = GameServer.State;

namespace Sysavan.Tests
{
    // Groups: this device's player and others acting through the server's API with their own tokens, on one server.
    [Collection("PersistentDataPath")]
    public class GroupTests
    {
        /// <summary>
        /// These shortcuts resolve through HomePageUI.current on every read, so they follow the
        /// live scene after each Boot. chat and search may be Unity-null while their page is not
        /// built, which is why Views and Start test them before use.
        /// </summary>
        static GroupContainerUI container => HomePageUI.current.groupContainerUI;
        static GroupProfileUI profile => container.groupUI.groupProfileUI;
        static GroupChatUI chat => container.groupUI.groupChatUI;
        static SearchGroupUI search => container.browseGroupUI.searchGroupUI;

        /// <summary>
        /// Builds the slash-separated hierarchy path from the root down to c by recursion, the form
        /// the click and type commands take. For example, a component named group under
        /// bottomNavigation under HomePageUI gives HomePageUI/bottomNavigation/group.
        /// </summary>
        static string PathOf(Component c) => c.transform.parent ? PathOf(c.transform.parent) + "/" + c.name : c.name;

        // A typed command in a frame of its own, as from the start command, once its target can be reached (a page or
        // dialog may still be moving in).
        static void Do(Player p, Func<string> line)
        {
            // The first check only increments frames and fails, so nothing is typed in the frame
            // Do was called from. From the next check on, line is evaluated and typed again each
            // time until the output has no "error". Until gets 10 as its limit, and the last
            // output becomes the failure message.
            var (output, frames) = ("", 0);
            Assert.True(p.Until(() => frames++ > 0 && !(output = p.Type(line())).Contains("error"), 10), output);
        }

        static void Do(Player p, string line) => Do(p, () => line);

        static void Tap(Player p, Component c) => Do(p, () => "click " + PathOf(c));

        /// <summary>
        /// The Func form finds the component afresh at each retry, for views that are destroyed and
        /// rebuilt between the lookup and the click.
        /// </summary>
        static void Tap(Player p, Func<Component> c) => Do(p, () => "click " + PathOf(c()));

        /// <summary>
        /// Typing goes through the same retrying command path as a click, addressed by the field's
        /// hierarchy path.
        /// </summary>
        static void Write(Player p, TMP_InputField field, string text) => Do(p, () => $"type {PathOf(field)} {text}");

        /// <summary>
        /// Waits for an open message box whose text equals text exactly and presses the named
        /// button: okButton by default, yesButton for confirmations. It then waits until
        /// DialogBoxManager has no DialogBox child left, so the next step cannot hit a closing
        /// dialog.
        /// </summary>
        static void Says(Player p, string text, string button = "okButton")
        {
            Assert.True(p.Until(() => p.messageBox && p.messageBox.opened && p.messageBox.messageText.text == text));
            Do(p, "click DialogBoxManager/MessageBox/" + button);
            Assert.True(p.Until(() => !DialogBoxManager.current.GetComponentInChildren<DialogBox>()));
        }

        /// <summary>
        /// The implicit Unity bool treats a missing or destroyed chat as false and yields an empty
        /// array. Otherwise the views come in the scroller's child order, which the tests index
        /// with earlier events first.
        /// </summary>
        static T[] Views<T>() where T : Component => chat ? chat.scroller.GetComponentsInChildren<T>() : new T[0];

        /// <summary>
        /// Issues a fresh access token for who while holding the state lock, because that State
        /// object is shared with the running server.
        /// </summary>
        static JObject Act(Player p, Account who, string path, object body)
        {
            string token;
            lock (p.server.state) token = p.server.state.IssueTokens(who).accessToken;
            using var http = new HttpClient();
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            // Posts the body as JSON to /api/v1/Groups/{path}, for example path Join with {
            // groupId = 101 }. The call blocks on Result and fails the test unless the answer's
            // code is 0.
            var answer = JObject.Parse(http.PostAsync($"{p.server.url}/api/v1/Groups/{path}", content).Result.Content.ReadAsStringAsync().Result);
            Assert.Equal(0, (int) answer["code"]);
            return answer;
        }

        // This device's player and another, both at level 10, past the tutorial and today's reward; `setup` adds groups;
        // then the group tab.
        static (Account me, Account other) Start(Player p, Action<State, Account, Account> setup = null)
        {
            // NewGame first creates this device's account, and its record is then edited under the
            // lock. Boot afterwards restarts the client, so it loads the edited records and
            // whatever groups setup made.
            var s = p.server.state;
            p.NewGame();
            Account me, other;
            lock (s)
            {
                me = s.accounts[p.Service<IAccountService>().userId];
                other = s.CreateAccount("other-device", false);
                foreach (var a in new[] { me, other })
                {
                    a.details.level = 10;
                    a.details.coins = 20000;
                    a.details.tutorialCompleted = a.details.firstGamePlayed = true;
                    a.dailyRewardDate = State.Now.Date;
                }
                // setup runs inside the same lock and receives the state and both accounts, so its
                // groups exist before the client boots.
                setup?.Invoke(s, me, other);
            }
            p.Boot();
            Assert.True(p.AtHome() && p.Until(() => HomePageUI.current && HomePageUI.current.homeUI.gameMenuUI.isOpen
                && HomePageUI.current.bottomNavigation.canvasGroup.blocksRaycasts));
            Do(p, "click HomePageUI/bottomNavigation/group");
            // && binds tighter than ||. Either the browse page is open with search present, or the
            // group page is open with chat present and the group hub connected. The hub is only
            // awaited when this player starts inside a group.
            Assert.True(p.Until(() => container.browseGroupUI.isOpen && search || container.groupUI.isOpen && chat
                && p.Service<IGroupHub>().connection.State == HubConnectionState.Connected));
            return (me, other);
        }

        /// <summary>
        /// Creates a group led by leader with the given joining state and, when member is not null,
        /// adds member with the Member role. Passing null leaves the leader alone in the group.
        /// </summary>
        static Group InGroup(State s, Account leader, Account member, GroupJoiningState joining = GroupJoiningState.Open)
        {
            var g = s.CreateGroup(leader, 2, "آلفا", "", joining, 0, 0, null);
            if (member != null) s.AddGroupMember(g, member.details.id, GroupRole.Member);
            return g;
        }

        /// <summary>
        /// Searches for title and waits until exactly one result shows that title before tapping
        /// it, so the tap cannot land on an item from the previous list. It then waits for the
        /// profile to show the same title.
        /// </summary>
        static void OpenProfile(Player p, string title)
        {
            Write(p, search.titleInputField, title);
            Tap(p, search.searchButton);
            Assert.True(p.Until(() => search.scrollController.data?.Count == 1
                && search.GetComponentInChildren<GroupItemView>()?.groupInfoView.displayNameText.text == title));
            Tap(p, search.GetComponentInChildren<GroupItemView>().button);
            Assert.True(p.Until(() => profile.isOpen && profile.groupInfoView.displayNameText.text == title));
        }

        [Fact]
        public void BrowseListsJoinableGroupsSearchesByTitleAndJoinsAnOpenGroupFromItsProfile()
        {
            using var p = new Player();
            var (me, other) = Start(p, (s, me, other) =>
            {
                // Only the first group is expected in the opening list. The second is created with
                // 20 in the position its profile later shows as the minimum level, above these
                // players' level 10, and it is reached only by searching its title.
                InGroup(s, other, null);
                s.CreateGroup(s.CreateAccount("third", false), 1, "بتا", "", GroupJoiningState.Open, 20, 0, null);
            });
            Assert.True(p.Until(() => search.scrollController.data?.Count == 1));
            Assert.Equal("آلفا", search.GetComponentInChildren<GroupItemView>().groupInfoView.displayNameText.text);
            // A title that matches neither group must bring up the zero-results object.
            Write(p, search.titleInputField, "گاما");
            Tap(p, search.searchButton);
            Assert.True(p.Until(() => search.zeroResultFoundGameObject.activeSelf));

            OpenProfile(p, "بتا");
            Assert.Equal("20", profile.minLevelToJoinText.text);
            // Escape closes the profile and returns to the browse page before the next search.
            Do(p, "key escape");
            Assert.True(p.Until(() => !profile.isOpen && container.browseGroupUI.isOpen));
            OpenProfile(p, "آلفا");
            var members = profile.GetComponentsInChildren<GroupMemberItemView>();
            Assert.Equal((1, other.details.displayName, "باز"), (members.Length, members[0].userInfoView.displayNameView.text, profile.joiningStateText.text));
            Tap(p, profile.joinButton);
            // Joining an open group switches straight to the group page, whose member count goes
            // from 1 to 2, and the chat gets one join event view.
            Assert.True(p.Until(() => container.groupUI.isOpen && container.groupUI.groupInfoView.memberCountText.text == "2"));
            Assert.True(p.Until(() => Views<JoinGroupEventView>().Length == 1));
            lock (p.server.state) Assert.NotNull(p.server.state.GroupOfUser(me.details.id)?.Member(other.details.id));
        }

        [Fact]
        public void CreatingAGroupWithABadgeCostsTheSettingsCoinsAndItsLeaderEditsItLater()
        {
            using var p = new Player();
            var (me, _) = Start(p);
            var editor = container.browseGroupUI.groupEditorUI;
            Tap(p, container.browseGroupUI.tabContainer.buttons[0].button);
            // The create price on the button reads 10000, against the 20000 coins Start gave each
            // account.
            Assert.True(p.Until(() => editor.gameObject.activeInHierarchy && editor.priceCreateButton.text == "10000"));
            Tap(p, editor.groupBadgeButton);
            Assert.True(p.Until(() => DialogBoxManager.current.GetComponentInChildren<GroupBadgeDialogBox>()?.opened == true));
            // Picks the badge item at index 3 among the cloned prefabs; the server check below
            // expects it as badge 3.
            Do(p, "click DialogBoxManager/GroupBadgeDialogBox/groupBadgeListViewContainer/groupBadgeItemViewPrefab(Clone)[3]/button");
            Write(p, editor.titleInputField, "آلفا");
            // Sets the joining dropdown to index 1, which the server check below expects as
            // RequestOnly.
            Do(p, () => $"call {PathOf(editor.joinStateDropdown)} set_value 1");
            // One press of the score stepper is expected to give minScoreToJoin 100.
            Tap(p, editor.minScoreStepper.increaseButton);
            Tap(p, editor.createButton);
            // Creation opens the group page and leaves 20000 - 10000 = 10000 coins, both in the
            // header and on the server.
            Assert.True(p.Until(() => container.groupUI.isOpen && HomePageUI.current.header.coinsButton.amountText.text == "10000"));
            Group g;
            lock (p.server.state) g = p.server.state.GroupOfUser(me.details.id);
            Assert.Equal(("آلفا", 3, GroupJoiningState.RequestOnly, 100, 10000), (g.title, g.badge, g.joiningState, g.minScoreToJoin, me.details.coins));

            Tap(p, container.groupUI.groupProfileButton);
            Assert.True(p.Until(() => profile.isOpen && profile.editButton.gameObject.activeInHierarchy));
            Tap(p, profile.editButton);
            var edit = profile.groupEditorUI;
            // The editor opened from the profile must be filled with the group's current title and
            // joining state.
            Assert.True(p.Until(() => edit.isOpen && edit.title == "آلفا" && edit.joinState == GroupJoiningState.RequestOnly));
            Write(p, edit.titleInputField, "آلفا دو");
            // One decrease takes the minimum score from 100 back to 0, as both the profile and the
            // server check then show.
            Tap(p, edit.minScoreStepper.decreaseButton);
            Tap(p, edit.editButton);
            Assert.True(p.Until(() => profile.isOpen && profile.groupInfoView.displayNameText.text == "آلفا دو" && profile.minScoreToJoinText.text == "0"));
            lock (p.server.state) Assert.Equal(("آلفا دو", 0), (g.title, g.minScoreToJoin));
            Do(p, "key escape");
            // After escape, the group page is the head page again and shows the new title.
            Assert.True(p.Until(() => !profile.isOpen && container.groupUI.isHead && container.groupUI.groupInfoView.displayNameText.text == "آلفا دو"));
        }

        [Fact]
        public void CreatingNeedsATitleTheLevelAndTheCoins()
        {
            using var p = new Player();
            // Starts one level and one coin short: level 9 and 9999 coins, against the 10000
            // price.
            var (me, _) = Start(p, (s, me, _) => (me.details.level, me.details.coins) = (9, 9999));
            var editor = container.browseGroupUI.groupEditorUI;
            Tap(p, container.browseGroupUI.tabContainer.buttons[0].button);
            Assert.True(p.Until(() => editor.gameObject.activeInHierarchy));
            Tap(p, editor.createButton);
            // The level refusal comes first, before the empty title is looked at.
            Says(p, "برای ساخت گروه باید سطحت 10 باشه");
            lock (p.server.state)
            {
                me.details.level = 10;
                // Pushes UserDetailsUpdated through the game hub so the client takes up level 10
                // without another boot. The wait below confirms that the client's account data
                // changed.
                GameServer.GameHub.PushToUser(p.server.state, me.details.id, "UserDetailsUpdated", p.server.state.UserDetails(me.details.id));
            }
            Assert.True(p.Until(() => p.Service<IAccountService>().data.level == 10));
            Tap(p, editor.createButton);
            // With the level met, the empty title is the next refusal. Once a title is typed, the
            // coins are the last.
            Says(p, "نام گروه رو وارد کن");
            Write(p, editor.titleInputField, "آلفا");
            Tap(p, editor.createButton);
            Says(p, "سکه کافی نداری");
            // None of the three refusals created a group on the server.
            lock (p.server.state) Assert.Empty(p.server.state.groups);
        }

        [Fact]
        public void AskingToJoinAGroupThatNeedsARequestAndTheLeadersAcceptanceOpensItsPage()
        {
            using var p = new Player();
            var (me, other) = Start(p, (s, me, other) => InGroup(s, other, null, GroupJoiningState.RequestOnly));
            OpenProfile(p, "آلفا");
            // A RequestOnly group hides the direct join button, leaving the request button as the
            // way in.
            Assert.False(profile.joinButton.gameObject.activeSelf);
            Tap(p, profile.requestJoinButton);
            var box = DialogBoxManager.current.GetComponentInChildren<RequestJoiningDialogBox>();
            Assert.True(p.Until(() => box && box.opened));
            Write(p, box.reuqestMessageInputField, "لطفا منو بپذیرید");
            Tap(p, box.sendButton);
            Says(p, "انجام شد");
            long request;
            // The request is stored as a RequestJoining event in the leader's group. Its id is
            // what SetJoiningResult takes as groupChatId.
            lock (p.server.state) request = p.server.state.GroupOfUser(other.details.id).events.Single(e => e.type == GroupEventType.RequestJoining).id;
            Act(p, other, "SetJoiningResult", new { accepted = true, groupChatId = request });
            // The leader's acceptance through the API opens this player's group page without any
            // tap. The chat then shows one result caption naming this player.
            Assert.True(p.Until(() => container.groupUI.isOpen && container.groupUI.groupInfoView.displayNameText.text == "آلفا"));
            Assert.True(p.Until(() => Views<JoinResultGroupEventView>().SingleOrDefault()?.captionText.text == $"درخواست پیوستن {me.details.displayName} به گروه تایید شد"));
        }

        [Fact]
        public void TheLeaderAcceptsOrDeclinesJoiningRequestsInTheChat()
        {
            using var p = new Player();
            Account second = null;
            var (me, other) = Start(p, (s, me, other) =>
            {
                InGroup(s, me, null, GroupJoiningState.RequestOnly);
                second = s.CreateAccount("second-device", false);
            });
            foreach (var who in new[] { other, second })
                Act(p, who, "RequestJoining", new { groupId = 101, message = "منم بیام؟" });
            Assert.True(p.Until(() => Views<RequestJoinGroupEventView>().Length == 2));
            var requests = Views<RequestJoinGroupEventView>();
            Assert.Equal("منم بیام؟", requests[0].requestMessageText.text);
            // Accepting the first request replaces its view with a join result. The remaining
            // request view is rebuilt, so the decline goes through the Func overload and looks it
            // up again.
            Tap(p, requests[0].acceptButton);
            Assert.True(p.Until(() => Views<RequestJoinGroupEventView>().Length == 1 && Views<JoinResultGroupEventView>().Length == 1));
            Tap(p, () => Views<RequestJoinGroupEventView>()[0].declineButton);
            Assert.True(p.Until(() => Views<RequestJoinGroupEventView>().Length == 0 && Views<JoinResultGroupEventView>().Length == 2));
            // Captions are checked in order: first the accepted requester, then the declined one.
            Assert.Equal(new[] { $"درخواست پیوستن {other.details.displayName} به گروه تایید شد", $"درخواست پیوستن {second.details.displayName} به گروه رد شد" },
                Views<JoinResultGroupEventView>().Select(v => v.captionText.text));
            Assert.True(p.Until(() => container.groupUI.groupInfoView.memberCountText.text == "2"));
            // Only the accepted account joins, leaving the members in the order leader, then
            // other.
            lock (p.server.state) Assert.Equal(new[] { me.details.id, other.details.id }, p.server.state.groups[101].members.Select(m => m.id));
        }

        [Fact]
        public void JoiningBelowTheGroupsMinimumLevelOrScoreGetsItsMessage()
        {
            using var p = new Player();
            Start(p, (s, me, other) =>
            {
                // The open group is created with 11 and the request-only one with 1 and 100. The
                // refusals below are the level message for the first and the score message for the
                // second.
                s.CreateGroup(other, 1, "آلفا", "", GroupJoiningState.Open, 11, 0, null);
                s.CreateGroup(s.CreateAccount("third", false), 1, "بتا", "", GroupJoiningState.RequestOnly, 1, 100, null);
            });
            OpenProfile(p, "آلفا");
            Tap(p, profile.joinButton);
            Says(p, "برای عضویت باید سطحت بالاتر باشه");
            Do(p, "key escape");
            Assert.True(p.Until(() => !profile.isOpen));
            OpenProfile(p, "بتا");
            Tap(p, profile.requestJoinButton);
            var box = DialogBoxManager.current.GetComponentInChildren<RequestJoiningDialogBox>();
            Assert.True(p.Until(() => box && box.opened));
            Write(p, box.reuqestMessageInputField, "سلام");
            Tap(p, box.sendButton);
            // The score refusal arrives only after the request message is sent, and it leaves the
            // profile and browse pages open.
            Says(p, "برای عضویت باید امتیازت بالاتر باشه");
            Assert.True(profile.isOpen && container.browseGroupUI.isOpen);
            // Each group still has only its creator as a member.
            lock (p.server.state) Assert.All(p.server.state.groups.Values, g => Assert.Single(g.members));
        }

        [Fact]
        public void TextAndStickerMessagesReachTheMembersLiveAreDeletedOrReportedAndCountAsUnreadElsewhere()
        {
            using var p = new Player();
            var (me, other) = Start(p, (s, me, other) => InGroup(s, other, me));
            var messaging = p.Service<IMessagingService>();
            Tap(p, chat.messageButton);
            // The text typed into the touch screen keyboard that the message button opened is sent
            // as a text message; the view count below includes it.
            Do(p, "type TouchScreenKeyboard سلام به همه");
            Tap(p, chat.stickerButton);
            var box = DialogBoxManager.current.GetComponentInChildren<StickerDialogBox>();
            Assert.True(p.Until(() => box && box.opened && box.GetComponentsInChildren<StickerCellView>().Length == 4));
            // The sticker cell at index 1 is expected to be stored as sticker id 2, which the
            // server check below decodes.
            Tap(p, box.GetComponentsInChildren<StickerCellView>()[1].button);
            Assert.True(p.Until(() => Views<MessageGroupEventView>().Length == 2));
            var g = p.server.state.groups[101];
            // Decodes each stored Message event with the client's messaging service and maps it to
            // its text, or to its sticker id as a string, in the order they were stored.
            lock (p.server.state)
                Assert.Equal(new[] { "سلام به همه", "2" }, g.events.Where(e => e.type == GroupEventType.Message).Select(e => messaging.Decode((string) e.chat["message"]))
                    .Select(m => m.type == Sysavan.Services.Models.Messaging.MessageType.Text ? messaging.GetTextFromMessage(m) : messaging.GetStickerIdFromMessage(m).ToString()));

            Act(p, other, "SendMessage", new { message = messaging.EncodeText("خوش اومدی") });
            Assert.True(p.Until(() => Views<TextMessageGroupEventView>().Length == 2));
            var (mine, theirs) = (Views<TextMessageGroupEventView>()[0], Views<TextMessageGroupEventView>()[1]);
            // Only this player's own message shows delete; the other member's message is the one
            // reported.
            Assert.Equal(("خوش اومدی", false, true), (theirs.messageText.text, theirs.deleteButton.gameObject.activeSelf, mine.deleteButton.gameObject.activeSelf));
            Tap(p, theirs.reportButton);
            Says(p, "مطمئنی که می‌خوای گزارش بدی؟", "yesButton");
            // The views are rebuilt after the report, so the own text message is looked up again
            // at index 0.
            Tap(p, () => Views<TextMessageGroupEventView>()[0].deleteButton);
            Says(p, "مطمئنی که می‌خوای پاک کنی؟", "yesButton");
            Assert.True(p.Until(() => Views<TextMessageGroupEventView>().Length == 1));
            lock (p.server.state)
            {
                Assert.Contains(me.details.id, g.events.Single(e => e.userId == other.details.id && e.type == GroupEventType.Message).reporters);
                // Three messages were stored: the text, the sticker and the other member's text.
                // Deleting the own text leaves 2, and the report stays on the other member's
                // message.
                Assert.Equal(2, g.events.Count(e => e.type == GroupEventType.Message));
            }

            // Button 3 is the group tab. The test moves home and waits for the transition to end
            // before the sticker arrives. It then expects the counter to reach 1 and to drop to 0
            // once the group tab is open again.
            var counter = HomePageUI.current.bottomNavigation.buttons[3].unreadCounter;
            Do(p, "click HomePageUI/bottomNavigation/home");
            Assert.True(p.Until(() => HomePageUI.current.GetActiveRootPage() != container && !HomePageUI.current.bottomNavigation.selected.inTransition));
            Act(p, other, "SendMessage", new { message = messaging.EncodeSticker(3) });
            Assert.True(p.Until(() => counter.intValue == 1));
            Do(p, "click HomePageUI/bottomNavigation/group");
            // Two sticker views are expected: the one sent earlier and the new one.
            Assert.True(p.Until(() => counter.intValue == 0 && Views<StickerMessageGroupEventView>().Length == 2));
        }

        [Fact]
        public void AskingForCoinsOrEnergiesAndDonatingMoveTheDonorsAndTheAskersBalances()
        {
            using var p = new Player();
            var (me, other) = Start(p, (s, me, other) => InGroup(s, other, me));
            Tap(p, chat.requestCoinButton);
            // Asking for coins locks both ask buttons behind a visible timer, and the asker cannot
            // donate to its own request.
            Assert.True(p.Until(() => Views<RequestDonationGroupEventView>().Length == 1 && chat.requestTimerContainer.gameObject.activeSelf));
            Assert.False(chat.requestCoinButton.interactable || chat.requestEnergyButton.interactable || Views<RequestDonationGroupEventView>()[0].donateButton.interactable);
            Act(p, other, "Donate", new { groupChatId = Views<RequestDonationGroupEventView>()[0].id });
            // The donation moves 20 coins. This player's 20000 becomes 20020 and the donor's
            // becomes 19980, and the request shows 20 of its 40.
            Assert.True(p.Until(() => HomePageUI.current.header.coinsButton.amountText.text == "20020"));
            Assert.True(p.Until(() => Views<RequestDonationGroupEventView>()[0].donationAmountText.text == "20/40"));

            // Now the other member asks for energy, and this player donates from that request's
            // view.
            Act(p, other, "RequestDonation", new { donationType = GroupDonationType.Energy });
            Assert.True(p.Until(() => Views<RequestDonationGroupEventView>().Length == 2));
            Tap(p, () => Views<RequestDonationGroupEventView>()[1].donateButton);
            // One donation fills half of an energy request for 2. This player's energy count must
            // then read 4 and the asker's 6.
            Assert.True(p.Until(() => p.Service<IAccountService>().data.energies == 4 && Views<RequestDonationGroupEventView>()[1].donationAmountText.text == "1/2"));
            lock (p.server.state)
                Assert.Equal((20020, 19980, 6), (me.details.coins, other.details.coins, other.details.energies));
        }

        [Fact]
        public void TheLeaderPromotesDemotesAndKicksMembersAndLeavesOnlyWhenAlone()
        {
            using var p = new Player();
            var (me, other) = Start(p, (s, me, other) => InGroup(s, me, other));
            // Keeps the server's member record so its role can be read after each step.
            var member = p.server.state.groups[101].Member(other.details.id);
            Tap(p, container.groupUI.groupProfileButton);
            Assert.True(p.Until(() => profile.isOpen && profile.GetComponentsInChildren<GroupMemberItemView>().Length == 2));
            Tap(p, profile.leaveButton);
            // The leader is refused leaving while another member is still in the group.
            Says(p, "تا زمانی که کاربر دیگه‌ای در گروه باشه مدیر گروه نمی‌تونه از گروه خارج بشه");
            // Member item views are named Id followed by the user id, which picks out the other
            // member's row.
            GroupMemberItemView Other() => profile.GetComponentsInChildren<GroupMemberItemView>().Single(v => v.name == $"Id {other.details.id}");
            GroupMemberDialogBox Box() => DialogBoxManager.current.GetComponentInChildren<GroupMemberDialogBox>();
            // Promotes to Officer and then demotes back to Member, each through the member dialog.
            // The dialog must close, and both the row's text and the server role must match.
            foreach (var (button, role) in new (Func<GroupMemberDialogBox, Component>, GroupRole)[] { (b => b.promoteButton, GroupRole.Officer), (b => b.demoteButton, GroupRole.Member) })
            {
                Tap(p, Other().button);
                Assert.True(p.Until(() => Box() && Box().opened));
                Tap(p, button(Box()));
                Assert.True(p.Until(() => !Box() && Other().groupRoleText.text == role.GetDisplayName()));
                lock (p.server.state) Assert.Equal(role, member.role);
            }
            Tap(p, Other().button);
            Assert.True(p.Until(() => Box() && Box().opened));
            Tap(p, Box().kickButton);
            Says(p, "مطمئنی؟", "yesButton");
            // After the kick only the leader's row remains, so leaving now succeeds. With nobody
            // left, the group is removed from the server.
            Assert.True(p.Until(() => profile.GetComponentsInChildren<GroupMemberItemView>().Length == 1));
            Tap(p, profile.leaveButton);
            Says(p, "مطمئنی؟", "yesButton");
            Assert.True(p.Until(() => container.browseGroupUI.isOpen && !profile.isOpen));
            lock (p.server.state) Assert.Empty(p.server.state.groups);
        }

        [Fact]
        public void AKickedMembersGroupPageCloses()
        {
            using var p = new Player();
            var (me, other) = Start(p, (s, me, other) => InGroup(s, other, me));
            // The leader kicks this player through the API. The group page closes without any tap,
            // and the group service holds no current group.
            Act(p, other, "Kick", new { userId = me.details.id });
            Assert.True(p.Until(() => container.browseGroupUI.isOpen && !container.groupUI.isOpen));
            Assert.Null(p.Service<IGroupService>().currentGroup);
        }

        [Fact]
        public void GroupEditsAndMemberAndOnlineCountsReachTheMembersLive()
        {
            using var p = new Player();
            var (me, other) = Start(p, (s, me, other) => InGroup(s, other, me));
            var info = container.groupUI.groupInfoView;
            // Two members are shown but one online, as only this device holds a group hub
            // connection at this point.
            Assert.True(p.Until(() => (info.memberCountText.text, info.onlineMemberCountText.text) == ("2", "1")));
            // The leader's edits through the API reach the open group page: title, badge 5 and a
            // closed joining state.
            Act(p, other, "Edit", new { badge = 5, title = "آلفا نو", description = "", joiningState = GroupJoiningState.Close, minLevelToJoin = 1, minScoreToJoin = 0 });
            Assert.True(p.Until(() => info.displayNameText.text == "آلفا نو" && info.badgeView.badgeId == 5));
            Account third;
            lock (p.server.state) third = p.server.state.CreateAccount("third", false);
            // The group is reopened directly on the server so the third account can join through
            // the API, raising the count to 3.
            p.server.state.groups[101].joiningState = GroupJoiningState.Open;
            Act(p, third, "Join", new { groupId = 101 });
            Assert.True(p.Until(() => info.memberCountText.text == "3" && Views<JoinGroupEventView>().Length == 1));

            string token;
            lock (p.server.state) token = p.server.state.IssueTokens(other).accessToken;
            // Opening a SignalR connection to the group hub as the other member raises the online
            // count to 2, and disposing it drops the count back to 1.
            var hub = new HubConnectionBuilder().WithUrl($"{p.server.url}/signalr/group", o => o.AccessTokenProvider = () => System.Threading.Tasks.Task.FromResult(token)).Build();
            hub.StartAsync().Wait();
            Assert.True(p.Until(() => info.onlineMemberCountText.text == "2"));
            hub.DisposeAsync().AsTask().Wait();
            Assert.True(p.Until(() => info.onlineMemberCountText.text == "1"));
        }
    }
}
