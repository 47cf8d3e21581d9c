/*
 * Exercises the game chat page end to end: seeded server state, the booted client UI, and a second
 * account acting through the HTTP API. Start seeds both accounts, boots, and sets up an accepted
 * friendly game. OpenChat then walks the menu to the chat page, and Send or Act post as the other
 * player with a freshly issued bearer token. The server state object is shared with the running
 * server, so every read or write of it here takes a lock on it. Client-side results arrive
 * asynchronously, over HTTP or the game hub, so assertions poll with p.Until instead of checking
 * once.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sysavan.Core.Dialogs;
using Sysavan.Presentation.HomePage;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.HomePage.Home.GameMenu;
using Sysavan.Presentation.HomePage.Home.GameMenu.GameListViews;
using Sysavan.Presentation.HomePage.Home.GameStatus;
using Sysavan.Presentation.HomePage.Home.GameStatus.ChatViews;
using Sysavan.Presentation.WebSocket;
using Sysavan.Services;
using Microsoft.AspNetCore.SignalR.Client;
using UnityEngine;
using Xunit;
using Message = Sysavan.WebApi.Models.Games.GameChatApiOutput.ChatMessageModel;

namespace Sysavan.Tests
{
    // In-game chat: this device and another level-5 player (acting through the server's API with its own token) in a friendly game.
    [Collection("PersistentDataPath")]
    public class ChatTests
    {
        /// <summary>
        /// Both accessors resolve through HomePageUI.current on each use, so they follow the live
        /// instance and are only usable after Boot has reached the home page.
        /// </summary>
        static GameMenuUI menu => HomePageUI.current.homeUI.gameMenuUI;
        static GameChatUI chat => menu.gameStatusUI.chatUI;

        /// <summary>
        /// Builds the slash-separated hierarchy path that click commands take by recursing up the
        /// parents. For example, okButton under MessageBox under DialogBoxManager gives
        /// "DialogBoxManager/MessageBox/okButton".
        /// </summary>
        static string PathOf(Component c) => c.transform.parent ? PathOf(c.transform.parent) + "/" + c.name : c.name;

        /// <summary>
        /// Type returns the command's console output, and any "error" in it means the click did not
        /// resolve to a tappable object.
        /// </summary>
        static void Tap(Player p, Component c) => Assert.DoesNotContain("error", p.Type("click " + PathOf(c)));

        /// <summary>
        /// Message views currently under the chat list, in hierarchy order, so index 0 is the first
        /// message shown.
        /// </summary>
        static GameEventItemView[] Views() => chat.listViewContainer.GetComponentsInChildren<GameEventItemView>();

        /// <summary>
        /// Waits for a message box with exactly this text, presses OK, then waits until it is gone
        /// so the next tap is not covered by it.
        /// </summary>
        static void Says(Player p, string text)
        {
            Assert.True(p.Until(() => p.messageBox && p.messageBox.messageText.text == text));
            p.Type("click DialogBoxManager/MessageBox/okButton");
            Assert.True(p.Until(() => !p.messageBox));
        }

        /// <summary>
        /// Issues new tokens for the given account under the state lock, posts the body as JSON,
        /// and blocks on .Result. Callers read "code" and "model" from the parsed reply.
        /// </summary>
        static JObject Act(Player p, GameServer.Account who, string path, object body)
        {
            string token;
            lock (p.server.state) token = p.server.state.IssueTokens(who).accessToken;
            using var http = new HttpClient();
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            return JObject.Parse(http.PostAsync($"{p.server.url}/api/v1/{path}", content).Result.Content.ReadAsStringAsync().Result);
        }

        // Both players at level 5, past the tutorial; this device asks the other for a friendly game, the other accepts; it is listed.
        static (GameServer.Account me, GameServer.Account other, GameServer.Match match) Start(Player p, Action<GameServer.Account> change = null)
        {
            var s = p.server.state;
            p.NewGame();
            GameServer.Account me, other;
            lock (s)
            {
                // My account is the one the client created in NewGame, looked up by the id the
                // client holds.
                me = s.accounts[p.Service<IAccountService>().userId];
                other = s.CreateAccount("other-device", false);
                foreach (var a in new[] { me, other })
                {
                    a.details.level = 5;
                    a.details.tutorialCompleted = a.details.firstGamePlayed = true;
                    a.dailyRewardDate = GameServer.State.Now.Date;
                }
                // Runs inside the lock and before Boot, so a test's change to my account is in
                // place when the client first loads it.
                change?.Invoke(me);
            }
            p.Boot();
            // Waits for the hub to be connected both on the client and in the server's connection
            // table; otherwise messages the other player sends later could not be pushed to this
            // device.
            Assert.True(p.AtHome() && p.Until(() => HomePageUI.current && menu.isOpen
                && p.Service<IGameHub>().connection.State == HubConnectionState.Connected && Connected(s, me)));
            p.Run(p.Service<IGameHelperService>().RequestFriendlyMatch(other.details.id, r => Assert.True(r.isSucceeded)));
            var gameId = (long) Act(p, other, "Games/NewFriendlyMatch", new { requesterId = me.details.id })["model"]["gameId"];
            Assert.True(p.Until(() => menu.competitorUserTurnGameListView.listView.items.Count == 1));
            // The server's match object is returned so tests can seed or inspect its chat, block
            // and report lists directly.
            lock (s) return (me, other, s.matches[gameId]);
        }

        // No service job of the game holds the progress box up.
        static bool Idle(Player p) => !DialogBoxManager.current.GetComponentInChildren<ProgressBox>();

        /// <summary>
        /// True once the account's id is among the server's hub connection values.
        /// </summary>
        static bool Connected(GameServer.State s, GameServer.Account a) { lock (s) return s.gameHubConnections.ContainsValue(a.details.id); }

        // The game from the games menu, then its chat.
        static void OpenChat(Player p)
        {
            // Opens the first game in the competitor-turn list, which Start left holding exactly
            // one game.
            Tap(p, menu.competitorUserTurnGameListView.content.GetComponentInChildren<GameItemView>().button);
            Assert.True(p.Until(() => menu.gameStatusUI.isHead));
            EngineHost.Frame();
            Tap(p, menu.gameStatusUI.chatButton);
            Assert.True(p.Until(() => chat.isHead));
        }

        /// <summary>
        /// Posts in the client's first game, the only one Start creates, and expects reply code 0.
        /// </summary>
        static void Send(Player p, GameServer.Account who, string message) =>
            Assert.Equal(0, (int) Act(p, who, "Games/SendGameMessage", new { gameId = p.Service<IGameHelperService>().games[0].id, message })["code"]);

        [Fact]
        public void ChatShowsTheMessagesSoFarWithTheirTimes()
        {
            using var p = new Player();
            var (me, other, match) = Start(p);
            var messaging = p.Service<IMessagingService>();
            lock (p.server.state)
            {
                // Messages are seeded on the server before the chat opens. 125 minutes ago is
                // expected to show as 2 hours and 330 seconds ago as 5 minutes, so the relative
                // time label rounds down to whole units.
                match.chat.Add(new Message { userId = other.details.id, message = messaging.EncodeText("سلام"), createdDate = GameServer.State.Now.AddMinutes(-125) });
                match.chat.Add(new Message { userId = me.details.id, message = messaging.EncodeSticker(3), createdDate = GameServer.State.Now.AddSeconds(-330) });
            }
            OpenChat(p);
            Assert.True(p.Until(() => Views().Length == 2));
            var (text, sticker) = ((GameTextMessageView) Views()[0], (GameStickerMessageView) Views()[1]);
            Assert.Equal((other.details.id, "سلام", "2 ساعت پیش"), (text.userId, text.messageText.text, text.dateText.text));
            // Sticker id 3 is expected to show the sprite named x_1_3.
            Assert.Equal((me.details.id, "x_1_3", "5 دقیقه پیش"), (sticker.userId, sticker.stickerImage.sprite.name, sticker.dateText.text));
            Assert.Equal(other.details.displayName, chat.competitorUserInfo.displayNameView.text);
        }

        [Fact]
        public void TextAndStickerAreSentAndTheOthersMessagesArriveLiveInTheChatOrAsUnreadOnTheGame()
        {
            using var p = new Player();
            var (me, other, match) = Start(p);
            Send(p, other, p.Service<IMessagingService>().EncodeText("اول"));
            // Before the chat opens, the other player's message raises the game item's unread
            // counter to 1; opening the chat then resets the status page's new message counter to
            // 0.
            Assert.True(p.Until(() => menu.competitorUserTurnGameListView.content.GetComponentInChildren<GameItemView>()?.unreadMessageCounter.intValue == 1));
            OpenChat(p);
            Assert.True(p.Until(() => Views().Length == 1 && menu.gameStatusUI.chatNewMessagesCounter.intValue == 0));

            Tap(p, chat.messageButton);
            Assert.True(p.Until(() => TouchScreenKeyboard.visible));
            Assert.DoesNotContain("error", p.Type("type TouchScreenKeyboard سلام حریف"));
            // Idle as well as the new view means the send has finished before the sticker button
            // is tapped.
            Assert.True(p.Until(() => Views().Length == 2 && Idle(p)));
            Tap(p, chat.stickerButton);
            var box = DialogBoxManager.current.GetComponentInChildren<StickerDialogBox>();
            Assert.True(p.Until(() => box && box.opened && box.GetComponentsInChildren<StickerCellView>().Length == 4));
            // The second of the four cells sends sticker id 2, shown as x_1_2.
            Tap(p, box.GetComponentsInChildren<StickerCellView>()[1].button);
            Assert.True(p.Until(() => Views().Length == 3));
            Assert.Equal("x_1_2", ((GameStickerMessageView) Views()[2]).stickerImage.sprite.name);
            var messaging = p.Service<IMessagingService>();
            // The server holds the three messages in sending order; texts decode to their words
            // and stickers to their id, giving "اول", the typed text, then "2".
            lock (p.server.state)
                Assert.Equal(new[] { "اول", "سلام حریف", "2" }, match.chat.Select(m => messaging.Decode(m.message))
                    .Select(m => m.type == Sysavan.Services.Models.Messaging.MessageType.Text ? messaging.GetTextFromMessage(m) : messaging.GetStickerIdFromMessage(m).ToString()));

            Send(p, other, messaging.EncodeText("خوبی؟"));
            Assert.True(p.Until(() => Views().Length == 4 && ((GameTextMessageView) Views()[3]).messageText.text == "خوبی؟"));
            // Escape leaves the chat for the game status page; from there a new message only
            // raises the chat's new message counter instead of adding a view.
            p.Type("key escape");
            Assert.True(p.Until(() => menu.gameStatusUI.isHead));
            Send(p, other, messaging.EncodeSticker(1));
            Assert.True(p.Until(() => menu.gameStatusUI.chatNewMessagesCounter.intValue == 1));
        }

        [Fact]
        public void ChatIsBlockedAndUnblockedReportedOnceAndClearedOnThisDeviceOnly()
        {
            using var p = new Player();
            var (me, other, match) = Start(p);
            Send(p, other, p.Service<IMessagingService>().EncodeText("سلام"));
            OpenChat(p);
            Assert.True(p.Until(() => Views().Length == 1));
            var menuItems = chat.popupMenu.menuItems;
            // The first menu item toggles: the first pass expects the block label and adds my id
            // to chatBlockedBy, the second expects the unblock label and removes it.
            foreach (var blocked in new[] { true, false })
            {
                Tap(p, chat.popupMenuButton);
                Assert.Equal(blocked ? "مسدود کردن" : "آزاد کردن", menuItems[0].GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
                Tap(p, menuItems[0]);
                Assert.True(p.Until(() => !chat.popupMenu.gameObject.activeSelf && Idle(p)));
                lock (p.server.state) Assert.Equal(blocked, match.chatBlockedBy.Contains(me.details.id));
            }

            Tap(p, chat.popupMenuButton);
            // Confirming the report both records it and blocks the chat, which is why the first
            // item then reads as unblock.
            Tap(p, menuItems[1]);
            Assert.True(p.Until(() => p.messageBox && p.messageBox.messageText.text == "میخوای این کاربر رو گزارش کنی؟"));
            p.Type("click DialogBoxManager/MessageBox/okButton");
            Assert.True(p.Until(() => !p.messageBox && Idle(p)));
            lock (p.server.state) Assert.True(match.chatReportedBy.Contains(me.details.id) && match.chatBlockedBy.Contains(me.details.id));
            Tap(p, chat.popupMenuButton);
            Assert.Equal("آزاد کردن", menuItems[0].GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
            // A second report is refused with a message, and the server still holds a single
            // report.
            Tap(p, menuItems[1]);
            Says(p, "قبلا این کاربر رو گزارش کردی!");
            lock (p.server.state) Assert.Single(p.server.state.chatReports);

            Tap(p, chat.popupMenuButton);
            // Clearing empties the chat on this device and stores a clear date for the game; the
            // message stays on the server, and reopening the chat still shows nothing.
            Tap(p, menuItems[2]);
            Assert.True(p.Until(() => Views().Length == 0));
            Assert.NotNull(p.Service<IGameHelperService>().GetChatClearDate(menu.gameStatusUI.game.id));
            p.Type("key escape");
            Assert.True(p.Until(() => menu.gameStatusUI.isHead));
            EngineHost.Frame();
            Tap(p, menu.gameStatusUI.chatButton);
            Assert.True(p.Until(() => chat.isHead));
            Assert.Empty(Views());
            lock (p.server.state) Assert.Single(match.chat);
        }

        [Fact]
        public void AStickerWhileChatIsDisabledAsksToEnableItThenIsSent()
        {
            using var p = new Player();
            // Chat is disabled on my account before Boot, so the client starts with it off.
            var (me, _, match) = Start(p, a => a.details.chatEnabled = false);
            OpenChat(p);
            Tap(p, chat.stickerButton);
            // A sticker tap with chat off asks to enable it; OK turns it on in the client's
            // account data and on the server.
            Assert.True(p.Until(() => p.messageBox && p.messageBox.messageText.text == "گفتگو برای تو غیر فعاله.\nمی\u200Cخوای فعال بشه؟"));
            p.Type("click DialogBoxManager/MessageBox/okButton");
            Assert.True(p.Until(() => p.Service<IAccountService>().data.chatEnabled && Idle(p)));
            lock (p.server.state) Assert.True(me.details.chatEnabled);

            Tap(p, chat.stickerButton);
            var box = DialogBoxManager.current.GetComponentInChildren<StickerDialogBox>();
            Assert.True(p.Until(() => box && box.opened && box.GetComponentInChildren<StickerCellView>()));
            Tap(p, box.GetComponentInChildren<StickerCellView>().button);
            Assert.True(p.Until(() => { lock (p.server.state) return match.chat.Count == 1; }));
        }

        [Fact]
        public void EmptyOrRefusedMessagesAreNotSentAndTextsNeedLevelFive()
        {
            using var p = new Player();
            var (_, other, match) = Start(p);
            OpenChat(p);
            var data = p.Service<IAccountService>().data;
            // Only the client's copy of the level is lowered, while the server account stays at
            // level 5; the refusal therefore comes from the client-side level check.
            data.level = 4;
            Tap(p, chat.messageButton);
            Says(p, "برای گفتگو باید سطحت 5 باشه");
            data.level = 5;

            // First an empty text is refused. After each pass the other player blocks the chat on
            // the server, so the second pass's text is refused because the opponent has blocked
            // chat.
            foreach (var (typed, error) in new[] { ("", "پیام خالیه"), ("سلام", "حریفت گفتگو رو مسدود کرده") })
            {
                Tap(p, chat.messageButton);
                Assert.True(p.Until(() => TouchScreenKeyboard.visible));
                p.Type("type TouchScreenKeyboard " + typed);
                Says(p, error);
                lock (p.server.state) match.chatBlockedBy.Add(other.details.id);
            }
            // Neither refused message reached the chat view or the server.
            Assert.Empty(Views());
            lock (p.server.state) Assert.Empty(match.chat);
        }
    }
}
