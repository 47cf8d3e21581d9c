/*
 * Drives the game client against an in-process GameServer through the Player harness to test
 * buying things. Each test calls NewGame, edits its server account under a lock on server.state,
 * and boots the client. It then sends typed commands such as "click path", "type path text" and
 * "key escape", and polls with Until. Assertions compare the client's account data with the
 * server's account record, which is read under the same lock through Server. The Collection
 * attribute puts the class in the xUnit collection "PersistentDataPath", so it never runs in
 * parallel with other classes in that collection.
 */
using System;
using System.Linq;
using MyketPlugin;
using Sysavan.AvatarTest;
using Sysavan.Core.Dialogs;
using Sysavan.Presentation.HomePage;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.HomePage.Home.SelectGameType;
using Sysavan.Presentation.HomePage.Shops;
using Sysavan.Services;
using Sysavan.Services.Markets;
using UnityEngine;
using Xunit;

namespace Sysavan.Tests
{
    // The shop tab and its market purchases, the avatar shop, renaming, experience accelerators, rewarded ads.
    [Collection("PersistentDataPath")]
    public class ShopTests
    {
        /// <summary>
        /// Looks up the server-side account by the client's userId. Callers hold the lock on
        /// server.state, as Home and Server do.
        /// </summary>
        static GameServer.Account Me(Player p) => p.server.state.accounts[p.Service<IAccountService>().userId];

        /// <summary>
        /// Joins the names from the root down with slashes, the form "click" commands take; e.g.
        /// okButton under MessageBox under DialogBoxManager gives
        /// "DialogBoxManager/MessageBox/okButton". Siblings with the same name are not told apart
        /// here.
        /// </summary>
        static string PathOf(Component c) => c.transform.parent ? PathOf(c.transform.parent) + "/" + c.name : c.name;

        /// <summary>
        /// Takes the lock so the server cannot change the account while the delegate reads it;
        /// tests read into tuples so several fields come from one consistent moment.
        /// </summary>
        static T Server<T>(Player p, Func<GameServer.Account, T> read) { lock (p.server.state) return read(Me(p)); }

        // A player past the tutorial and the day's reward, started again with the server's account changed.
        static HomePageUI Home(Player p, Action<GameServer.Account> change)
        {
            // NewGame comes first so the edits below land on the account the next Boot will use.
            p.NewGame();
            lock (p.server.state)
            {
                var me = Me(p);
                me.details.tutorialCompleted = me.details.firstGamePlayed = true;
                // With today's date recorded as claimed, the daily-reward step is not offered at
                // startup, so no dialog covers the home menu.
                me.dailyRewardDate = GameServer.State.Now.Date;
                // The change callback runs last, so it can overwrite the flags set just above.
                change(me);
            }
            p.Boot();
            // The home menu must be open and the bottom navigation must accept raycasts; before
            // that, clicks sent by tests would not reach their buttons.
            Assert.True(p.AtHome() && p.Until(() => HomePageUI.current && HomePageUI.current.homeUI.gameMenuUI.isOpen
                && HomePageUI.current.bottomNavigation.canvasGroup.blocksRaycasts));
            return HomePageUI.current;
        }

        // A player's click, once the screen has settled (transitions over, new pages started).
        static void Click(Player p, Component c)
        {
            // The condition never becomes true, so this just lets the game run until the 0.3
            // timeout passes. The harness's reply to the click must not contain "error".
            p.Until(() => false, 0.3);
            Assert.DoesNotContain("error", p.Type("click " + PathOf(c)));
        }

        static void Ok(Player p)
        {
            p.Type("click DialogBoxManager/MessageBox/okButton");
            // Waits for the message box to close, so the next step does not find the old box.
            Assert.True(p.Until(() => !p.messageBox));
        }

        /// <summary>
        /// Polls until a message box shows exactly this text.
        /// </summary>
        static bool Says(Player p, string text) => p.Until(() => p.messageBox && p.messageBox.messageText.text == text);

        [Fact]
        public void ShopListsPacksInArrangementOrderAndCreditsOnlyPurchasesTheServerVerifies()
        {
            using var p = new Player();
            // Raising the first coin pack's arrangement to 3 makes list order depend on
            // arrangement rather than position; the check below expects ids 2 then 1 in the coin
            // group.
            lock (p.server.state) p.server.state.data.shop.hardCurrencyShop.coins[0].arrangement = 3;
            var home = Home(p, me => { });
            p.Type("click HomePageUI/bottomNavigation/shop");
            // Page 0 of the page navigation holds the shop.
            var shop = home.pageNavigation.pages[0].GetComponent<ShopUI>();
            // Rows are built only once the market service is initialized, and five group views are
            // expected.
            Assert.True(p.Until(() => p.Service<IMarketService>().initialized && shop.groupViewContainer.childCount == 5));
            var groups = shop.groupViewContainer.GetComponentsInChildren<GroupItemView>();
            Assert.Equal(new[] { "پیشنهاد استثنائی", "سکه", "انرژی", "حساب ویژه", "استیکر" }, groups.Select(g => g.bannerText.text));
            Assert.Equal(new[] { 2, 1 }, groups[1].listView.items.Select(i => i.id));
            var data = p.Service<IAccountService>().data;
            // failures counts the "User canceled" errors already seen, so each Buy waits for a new
            // one rather than matching an old one.
            int coins = data.coins, energies = data.energies, failures = 0;

            // The store never pays on its own: every purchase first fails.
            void Buy(GroupItemView group)
            {
                Click(p, group.listView.GetView(group.listView.items[0]).button);
                // Split gives one more piece than there are matches; e.g. with failures at 1, this
                // waits until the text appears twice.
                Assert.True(p.Until(() => p.console.ToString().Split("Purchase Error User canceled").Length - 1 > failures));
                failures++;
            }

            Buy(groups[1]);
            // After the failed purchase and a half-second wait, coins must be unchanged on both
            // the client and the server.
            p.Until(() => false, 0.5);
            Assert.Equal((coins, coins), (data.coins, Server(p, me => me.details.coins)));
            // Completing the purchase of product sysavan_item_2 makes the server verify it, and
            // 1500 coins are credited on both sides.
            MyketIAB.CompletePurchaseForTest("sysavan_item_2");
            Assert.True(Says(p, "از خرید شما متشکریم"));
            Assert.Equal((coins + 1500, coins + 1500), (data.coins, Server(p, me => me.details.coins)));
            Ok(p);

            Buy(groups[4]);
            MyketIAB.CompletePurchaseForTest("sysavan_item_5");
            // The sticker group's view is destroyed once its pack is bought, and sticker pack 2 is
            // then on both sides.
            Assert.True(p.Until(() => !groups[4]) && Says(p, "از خرید شما متشکریم"));
            Assert.True(data.stickerPacks.Contains(2) && Server(p, me => me.details.stickerPacks.Contains(2)));
            Ok(p);

            Buy(groups[2]);
            // The token of this completed purchase is at once recorded as an existing order. The
            // server's check then finds it already used, so the expected message shows and
            // energies stay as they were.
            var seen = MyketIAB.CompletePurchaseForTest("sysavan_item_3");
            lock (p.server.state) p.server.state.orders.Add(new GameServer.Order { purchaseToken = seen.PurchaseToken });
            Assert.True(Says(p, "این محصول قبلا خریداری و به حساب شما اضافه شده"));
            Assert.Equal((energies, energies), (data.energies, Server(p, me => me.details.energies)));
        }

        [Fact]
        public void AvatarShopTriesOnBuysAndSetsAvatarsRefusesShortCoinsAndKeepsLevelLocks()
        {
            using var p = new Player();
            // 260 coins covers one hair purchase (150, see below) but not the face item tried
            // later.
            var menu = Home(p, me => me.details.coins = 260).homeUI.gameMenuUI;
            Click(p, menu.userInfoView.avatarViewButton);
            var shop = menu.avatarShopUI;
            Assert.True(p.Until(() => shop.isOpen));
            // First clicks the category button whose Type name matches part, waits until that
            // category has items, and returns the first one.
            ShopAvatar First(string part)
            {
                Click(p, shop.ButtonAvatars.Single(b => b.Type.ToString() == part).Image);
                Assert.True(p.Until(() => shop.ShopAvatars.Count > 0));
                return shop.ShopAvatars[0];
            }

            var hair = First("Hair");
            Click(p, hair.PreviewButton);
            Assert.True(shop.AvatarPopup.gameObject.activeSelf && hair.BuyButton.gameObject.activeSelf);
            // The preview popup shows only its active entries, here parts 1002 and 1003, and its
            // Details start on the first one.
            Assert.Equal(new[] { 1002, 1003 }, shop.AvatarPopup.Avatars.Where(a => a.gameObject.activeSelf).Select(a => a.Details.avatarPartId));
            Assert.Equal(1002, shop.AvatarPopup.Details.avatarPartId);
            // Clicking the popup itself closes it and also hides the item's buy button.
            Click(p, shop.AvatarPopup);
            Assert.False(shop.AvatarPopup.gameObject.activeSelf || hair.BuyButton.gameObject.activeSelf);
            Click(p, hair.PreviewButton);
            Click(p, shop.AvatarPopup.Avatars[1]);
            // Only the tapped entry keeps its frame enabled.
            Assert.True(shop.AvatarPopup.Avatars[1].Frame.enabled && !shop.AvatarPopup.Avatars[0].Frame.enabled);
            // Selecting the item buys it. Coins drop from 260 to 110, so it cost 150, and both
            // parts go into the inventory while 1003 is worn.
            Click(p, hair.SelectButton);
            Assert.True(p.Until(() => Server(p, me => me.details.avatarPartIds.Split('-').Contains("1003"))
                && shop.scrollControllerHair.GetComponentInChildren<ShopAvatar>()?.Text.text == "انتخاب شده"));
            Assert.Equal((110, 110), (p.Service<IAccountService>().data.coins, Server(p, me => me.details.coins)));
            Assert.EndsWith("-1002-1003", Server(p, me => me.details.inventoryOfAvatarPartIds));

            // The face item costs more than the 110 coins left. The out-of-coin dialog appears
            // instead, and after half a second the server still holds 110.
            Click(p, First("Face").SelectButton);
            Assert.True(p.Until(() => DialogBoxManager.current.GetComponentInChildren<RunOutOfCoinDialogBox>()));
            p.Until(() => false, 0.5);
            Assert.Equal(110, Server(p, me => me.details.coins));
            p.Type("click DialogBoxManager/RunOutOfCoinDialogBox/cancelButton");

            // This clothe item is locked until level 3, and previewing it opens neither the popup
            // nor the buy button.
            var clothe = First("Clothe");
            Assert.True(clothe.Details.isLocked && clothe.Lock.activeSelf);
            Assert.Equal("سطح 3", clothe.LockText.text);
            Click(p, clothe.PreviewButton);
            Assert.False(shop.AvatarPopup.gameObject.activeSelf || clothe.BuyButton.gameObject.activeSelf);
        }

        [Fact]
        public void RenameIsFreeWhileAbilitiesLastThenCostsCoinsAndAnEmptyNameIsIgnored()
        {
            using var p = new Player();
            // One free rename plus 150 coins lets the loop below do one free rename and one paid
            // rename.
            var menu = Home(p, me => (me.details.coins, me.details.renameAbilityCount) = (150, 1)).homeUI.gameMenuUI;
            var ui = menu.changeDisplayNameUI;
            string name = Server(p, me => me.details.displayName);
            void Rename(string text)
            {
                Click(p, menu.userInfoView.displayNameButton);
                Assert.True(p.Until(() => ui.isOpen));
                p.Type($"type {PathOf(ui.displayNameInputField)} {text}");
                Click(p, ui.applyButton);
            }

            // A name of a single space is ignored: no message box opens and the server's name is
            // unchanged. Escape then closes the form.
            Rename(" ");
            p.Until(() => false, 0.5);
            Assert.False(p.messageBox);
            Assert.Equal(name, Server(p, me => me.details.displayName));
            p.Type("key escape");
            Assert.True(p.Until(() => !ui.isOpen));

            // The first rename uses the free ability, so the price shows "0" and coins stay 150.
            // The second costs 100, leaving 50, and the ability count stays 0.
            foreach (var (text, price, coins) in new[] { ("علی", "0", 150), ("رضا", "100", 50) })
            {
                Rename(text);
                Assert.Equal(price, ui.applyButtonPriceText.text);
                Assert.True(p.Until(() => p.messageBox));
                p.Type("click DialogBoxManager/MessageBox/yesButton");
                Assert.True(Says(p, "نام شما تغییر کرد"));
                Assert.Equal((text, coins, 0), Server(p, me => (me.details.displayName, me.details.coins, me.details.renameAbilityCount)));
                Assert.Equal(text, menu.userInfoView.displayNameView.displayNameText.text);
                Ok(p);
            }
            Click(p, menu.userInfoView.displayNameButton);
            // When the form is reopened, its apply button starts out not interactable.
            Assert.True(p.Until(() => ui.isOpen) && !ui.applyButton.interactable);
        }

        [Fact]
        public void BoughtExperienceAcceleratorIsTurnedOnForItsDays()
        {
            using var p = new Player();
            Home(p, me => me.details.coins = 500);
            bool? bought = null, set = null;
            // Run drives each coroutine to its end, so the callbacks have set bought and set
            // before the assert.
            p.Run(p.Service<IShopsService>().BuyExperienceAccelerator(9, r => bought = r.isSucceeded));
            p.Run(p.Service<IAccountService>().SetExperienceAccelerator(9, r => set = r.isSucceeded));
            Assert.True(bought == true && set == true);
            // Coins fall from 500 to 100, so accelerator 9 cost 400. It doubles experience for
            // three days, and the 2.9 lower bound leaves room for the time the test takes.
            Assert.Equal(100, p.Service<IAccountService>().data.coins);
            var (coins, factor, until) = Server(p, me => (me.details.coins, me.experienceFactor, me.experienceFactorExpiration.Value));
            Assert.Equal((100, 2f), (coins, factor));
            Assert.InRange((until - GameServer.State.Now).TotalDays, 2.9, 3);
        }

        [Fact]
        public void RewardedAdGivesEnergiesOnceThenIsRefusedUntilTheNextValidTime()
        {
            using var p = new Player();
            // With no coins or energies, each ranked-match button leads to its run-out dialog.
            var menu = Home(p, me => (me.details.coins, me.details.energies) = (0, 0)).homeUI.gameMenuUI;
            var data = p.Service<IAccountService>().data;
            void RankedMatch(Func<SelectGameTypeUI, RankedMatchButton> button)
            {
                Click(p, menu.newGameButton);
                Assert.True(p.Until(() => menu.selectGameTypeUI.isOpen));
                Click(p, button(menu.selectGameTypeUI).button);
            }

            RankedMatch(ui => ui.energyRankedMatchButton);
            Assert.True(p.Until(() => DialogBoxManager.current.GetComponentInChildren<RunOutOfEnergyDialogBox>()));
            p.Type("click DialogBoxManager/RunOutOfEnergyDialogBox/adsButton");
            // Watching the ad gives one energy and pushes the next allowed ad more than 29 minutes
            // ahead.
            Assert.True(p.Until(() => data.energies == 1));
            Assert.Contains("Tapsell: showing ad", p.console.ToString());
            Assert.Equal(1, Server(p, me => me.details.energies));
            Assert.True(Server(p, me => me.details.nextValidAdTime) > GameServer.State.Now.AddMinutes(29));

            RankedMatch(ui => ui.coinsRankedMatchButton);
            Assert.True(p.Until(() => DialogBoxManager.current.GetComponentInChildren<RunOutOfCoinDialogBox>()));
            p.Type("click DialogBoxManager/RunOutOfCoinDialogBox/adsButton");
            // A second ad, asked for from the coin dialog before that time, is refused and
            // energies stay at 1 on both sides.
            Assert.True(Says(p, "هنوز زمان دیدن ویدیوی بعدی نرسیده"));
            Assert.Equal((1, 1), (data.energies, Server(p, me => me.details.energies)));
        }
    }
}
