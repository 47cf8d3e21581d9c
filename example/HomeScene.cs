// Scene 2 (HomePageUI): the home screen's root objects and the scene data its code reads.
using System;
using System.Linq;
using System.Reflection;
using EnhancedUI.EnhancedScroller;
using Sysavan.AvatarTest;
using Sysavan.Core;
using Sysavan.Core.Attributes;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Tutorials;
using Sysavan.Core.Views.BottomNavigations;
using Sysavan.Core.Views.BottomNavigations.Buttons;
using Sysavan.Core.Views.PageNavigations;
using Sysavan.Core.Views.Tabs;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.Avatars;
using Sysavan.Presentation.HomePage;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.HomePage.Dialogs.DailyRewardDialog;
using Sysavan.Presentation.HomePage.Dialogs.StickerDialog;
using Sysavan.Presentation.HomePage.Groups;
using Sysavan.Presentation.HomePage.Groups.Browse;
using Sysavan.Presentation.HomePage.Groups.Browse.Editor;
using Sysavan.Presentation.HomePage.Groups.Browse.Search;
using Sysavan.Presentation.HomePage.Groups.Browse.Search.Profile;
using Sysavan.Presentation.HomePage.Groups.Group;
using Sysavan.Presentation.HomePage.Groups.Group.Chat;
using Sysavan.Presentation.HomePage.Groups.Ranking;
using Sysavan.Presentation.HomePage.Groups.Group.Chat.EventViews;
using Sysavan.Presentation.HomePage.Groups.Group.Chat.Scroller;
using Sysavan.Presentation.HomePage.Headers;
using Sysavan.Presentation.HomePage.Home;
using Sysavan.Presentation.HomePage.Home.AvatarShop;
using Sysavan.Presentation.HomePage.Home.AvatarShop.Scroller;
using Sysavan.Presentation.HomePage.Home.Friends;
using Sysavan.Presentation.HomePage.Home.Friends.FriendList;
using Sysavan.Presentation.HomePage.Home.Friends.SearchUsers;
using Sysavan.Presentation.HomePage.Home.GameMenu;
using Sysavan.Presentation.HomePage.Home.GameMenu.GameListViews;
using Sysavan.Presentation.HomePage.Home.GameStatus;
using Sysavan.Presentation.HomePage.Home.GetReady;
using Sysavan.Presentation.HomePage.Settings;
using Sysavan.Presentation.HomePage.Shops;
using Sysavan.Presentation.HomePage.Statistics;
using Sysavan.Presentation.HomePage.Statistics.History;
using Sysavan.Presentation.HomePage.Statistics.Stats;
using Sysavan.Presentation.HomePage.Tutorials;
using Sysavan.Presentation.Notifications;
using Sysavan.Stats;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Example
{
    public static partial class Host
    {
        // The guided first games' steps and their text boxes' words.
        static readonly (string id, string text)[] Tutorials =
        {
            ("GameMenuUI_NewGame_Tutorial", "برای اولین بازیت روی «بازی جدید» بزن."),
            ("SelectGameTypeUI_RankedMatch_Tutorial", "با یک انرژی بازی رتبه‌ای شروع کن تا برات حریف پیدا کنیم."),
            ("GameStatusUI_Play_Tutorial", "نوبت توئه! روی «بازی کن» بزن."),
            ("SelectGameCategoryUI_Tutorials", "یکی از موضوع‌ها رو انتخاب کن و به سه سوالش جواب بده."),
            ("GameStatusUI_ViewAnswers_Tutorial", "روی هر دایره بزن تا سوال و جوابت رو ببینی."),
            ("GameStatusUI_BackToGameMenuUI_Tutorial", "حالا تا حریفت بازی کنه به صفحه اصلی برگرد."),
            ("GameMenuUI_SecondNewGame_Tutorial", "منتظر حریف نمون، یک بازی دیگه شروع کن."),
            ("GameMenuUI_Avatar_Tutorial", "روی چهره‌ات بزن و شکلش رو عوض کن."),
            ("GameMenuUI_NavigateToShop_Tutorial", "توی فروشگاه یک هدیه منتظرته."),
            ("ShopUI_Purchase_Tutorial", "این سکه‌ها هدیه ماست، بگیرشون!"),
            ("ShopUI_NavigateToGameMenuUI_Tutorial", "حالا به خانه برگرد."),
            ("GameMenuUI_FAQ_Tutorial", "اگه سوالی داشتی، جوابش توی تنظیمات، بخش سوالات متداوله.")
        };

        /// <summary>
        /// Builds the home scene top-down: dialog prefabs, then the scene-wide objects
        /// (SceneContext, EventSystem, audio, notifications, tutorials), then the HomePageUI tree
        /// of pages, tabs and widgets. The second half runs EngineHost.Deserialize on that tree and
        /// then reads fields this method never assigns itself, such as menu.selectGameTypeUI,
        /// shop.coinPackGroupPrefab or roundListView, so those steps must stay after the
        /// Deserialize of home. The last steps hide nested pages and dialog boxes and wire the
        /// tutorial steps to their target buttons.
        /// </summary>
        static void HomeScene()
        {
            // The returned dialog component is kept only where this method fills in its fields
            // later: dailyReward, review (its rating stars, in Settings) and profileBox.
            Prefab<RedeemInviterCodeDialogBox>("Dialogs/RedeemInviterCodeDialogBox");
            var dailyReward = Prefab<DailyRewardDialogBox>("Dialogs/DailyRewardDialogBox");
            // Enumerable.Range(1, 7) yields 1 through 7, so the seven views are named day1 … day7
            // and stored in that order.
            dailyReward.dailyRewardViews = Enumerable.Range(1, 7).Select(day =>
            {
                var view = Add<DailyRewardView>(dailyReward, "day" + day);
                // Unit names are format templates: the single categories use a {0} placeholder,
                // and CoinAndEnergy uses {0} for coins and {1} for energy.
                view.categories = new[] { (DailyRewardCategory.Coin, "{0} سکه"), (DailyRewardCategory.Energy, "{0} انرژی"),
                    (DailyRewardCategory.CoinAndEnergy, "{0} سکه و {1} انرژی") }.Select(c => new DailyRewardView.CategoryModel { category = c.Item1, unitName = c.Item2 }).ToArray();
                // One blank Sprite per array, so the coin and energy sprite arrays are not empty.
                view.coinSprites = new[] { new Sprite() };
                view.energySprites = new[] { new Sprite() };
                return view;
            }).ToArray();
            Prefab<RequestFriendlyGameDialogBox>("Dialogs/RequestFriendlyGameDialogBox");
            Prefab<NewsDialogBox>("Dialogs/NewsDialogBox");
            var review = Prefab<ReviewDialogBox>("Dialogs/ReviewDialogBox");
            Prefab<RunOutOfCoinDialogBox>("Dialogs/RunOutOfCoinDialogBox");
            Prefab<RunOutOfEnergyDialogBox>("Dialogs/RunOutOfEnergyDialogBox");
            Prefab<UserDialogBox>("Dialogs/UserDialogBox");
            // The profile dialog's StatsUI is a child of the dialog and gets its own
            // CategoryInformation template, separate from the statistics page's one.
            var profileBox = Prefab<ProfileDialogBox>("Dialogs/ProfileDialogBox");
            (profileBox.statsUI = Add<StatsUI>(profileBox, "statsUI")).CategoryInformation = Template<CategoryInformation>();

            // Zenject's SceneContext is the dependency-injection root for this scene's objects.
            new GameObject("SceneContext").AddComponent<SceneContext>();
            // Unity UI needs an EventSystem in the scene to deliver clicks to the Buttons added
            // below.
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("AudioPlayer").AddComponent<AudioPlayer>();
            // The green and red notifications are standalone templates, not children of the
            // manager.
            var notifications = new GameObject("NotificationManager").AddComponent<NotificationManager>();
            notifications.greenNotification = Template<Notification>("greenNotification");
            notifications.redNotification = Template<Notification>("redNotification");
            // Kept because its tutorials array is filled at the end, once every step and its
            // target exist.
            var tutorialManager = new GameObject("TutorialManager").AddComponent<TutorialManager>();
            new GameObject("TutorialDirector").AddComponent<TutorialDirector>();

            var home = new GameObject("HomePageUI").AddComponent<HomePageUI>();
            home.pageNavigation = Add<PageNavigation>(home, "pageNavigation");
            var bottomNavigation = home.bottomNavigation = Add<BottomNavigation>(home, "bottomNavigation");
            // The header and the bottom bar each get a CanvasGroup on their own object, assigned
            // to their canvasGroup field, next to their tween motion components.
            bottomNavigation.canvasGroup = bottomNavigation.gameObject.AddComponent<CanvasGroup>();
            home.header = Add<Header>(home, "header");
            home.header.canvasGroup = home.header.gameObject.AddComponent<CanvasGroup>();
            home.header.gameObject.AddComponent<TweenHeaderMotion>();
            bottomNavigation.gameObject.AddComponent<TweenBottomNavigationMotion>();
            home.pageNavigation.gameObject.AddComponent<TweenPageNavigationMotion>();
            // Each frame is a child object carrying a CanvasGroup, and its RectTransform becomes
            // the page navigation's new or old page frame.
            home.pageNavigation.newPageFrame = Add<CanvasGroup>(home.pageNavigation, "newPageFrame").GetComponent<RectTransform>();
            home.pageNavigation.oldPageFrame = Add<CanvasGroup>(home.pageNavigation, "oldPageFrame").GetComponent<RectTransform>();
            // This array's order is the index space for casts of BottomNavigation.Button, both in
            // the default selection and in the Tab helper near the end, so it has to follow that
            // enum's order.
            bottomNavigation.buttons = new[] { "shop", "statistics", "home", "group", "settings" }.Select(name =>
            {
                var button = Add<BottomNavigationButton>(bottomNavigation, name);
                button.gameObject.AddComponent<Button>();
                button.gameObject.AddComponent<TweenBottomPageNavigationButtonMotion>();
                return button;
            }).ToArray();
            // The Home button is the bar's default selection.
            bottomNavigation.defaultSelection = bottomNavigation.buttons[(int) BottomNavigation.Button.Home];

            var statistics = Add<StatisticsUI>(home, "statisticsUI");
            // Root pages are listed in the same order as the bottom buttons: shop, statistics,
            // home, group, settings. rootPages[0] is read back as the ShopUI further down.
            Page[] rootPages = { Add<ShopUI>(home, "shopUI"), statistics, home.homeUI = Add<HomeUI>(home, "homeUI"),
                home.groupContainerUI = Add<GroupContainerUI>(home, "groupContainerUI"), home.settingsUI = Add<SettingsUI>(home, "settingsUI") };
            // The cast needs each root page's transform to be a RectTransform.
            home.pageNavigation.pages = rootPages.Select(page => (RectTransform) page.transform).ToArray();
            // Each root page gets its own Canvas.
            foreach (var page in rootPages) page.gameObject.AddComponent<Canvas>();
            // Statistics tabs: history first, stats second, so pages[1] in the next line is the
            // StatsUI page.
            Tabs(statistics, out statistics.pageNavigation, out statistics.tabContainer,
                Add<HistoryUI>(statistics, "historyUI"), Add<StatsUI>(statistics, "statsUI"));
            statistics.pageNavigation.pages[1].GetComponent<StatsUI>().CategoryInformation = Template<CategoryInformation>();

            // One GroupProfileUI under home serves the ranking dialog, both group searches and the
            // group page.
            var groupProfile = Add<GroupProfileUI>(home, "groupProfileUI");
            Ranking(Prefab<RankingDialogBox>("Dialogs/RankingDialogBox"), groupProfile);
            var browse = home.groupContainerUI.browseGroupUI = Add<BrowseGroupUI>(home.groupContainerUI, "browseGroupUI");
            var browseSearch = Add<SearchGroupUI>(browse, "searchGroupUI");
            // Browse has two tabs, the group editor and the search. Its default is then moved from
            // the editor (index 0, set by Tabs) to the search (index 1).
            Tabs(browse, out browse.pageNavigation, out browse.tabContainer, Add<GroupEditorUI>(browse, "groupEditorUI"), browseSearch);
            browse.tabContainer.defaultSelection = browse.tabContainer.buttons[1];
            var group = home.groupContainerUI.groupUI = Add<GroupUI>(home.groupContainerUI, "groupUI");
            (group.groupGameUI = Add<Sysavan.Presentation.HomePage.Groups.Games.GroupGameUI>(home.groupContainerUI, "groupGameUI")).gameObject.SetActive(false);
            var groupGameStatus = group.groupGameUI.groupGameStatusUI = Add<Sysavan.Presentation.HomePage.Groups.Games.Status.GroupGameStatusUI>(group.groupGameUI, "groupGameStatusUI");
            groupGameStatus.questionUI = Questions(group.groupGameUI); // beside the status page, which hides itself while a turn is reviewed
            (groupGameStatus.getReadyUI = Add<GetReadyUI>(groupGameStatus, "getReadyUI")).categoryCard = Add<Sysavan.Presentation.HomePage.Home.SelectGameCategory.CategoryCard>(groupGameStatus.getReadyUI, "categoryCard");
            // The chat tab is passed as the Canvas added to its object. Tabs reads only the
            // component's transform and name, and those are the chat object's. Groups later makes
            // this chat tab (index 1) the default.
            Tabs(group, out group.pageNavigation, out group.tabContainer,
                group.searchGroupUI = Add<SearchGroupUI>(group, "searchGroupUI"), Add<GroupChatUI>(group, "groupChatUI").gameObject.AddComponent<Canvas>());
            // A chained assignment, so all four fields point at the same profile page.
            browseSearch.groupProfileUI = group.searchGroupUI.groupProfileUI = group.groupProfileUI = groupProfile;

            var menu = home.homeUI.gameMenuUI = Add<GameMenuUI>(home.homeUI, "gameMenuUI");
            var friends = menu.friendsUI = Add<FriendsUI>(menu, "friendsUI");
            var searchUsers = Add<SearchUsersUI>(friends, "searchUsersUI");
            var friendList = Add<FriendListUI>(friends, "friendListUI");
            // Friends tabs: user search first, friend list second.
            Tabs(friends, out friends.pageNavigation, out friends.tabContainer, searchUsers, friendList);
            // The user search list rows are 150-high cell templates whose currentUserTag child
            // starts hidden.
            var userCell = (searchUsers.scrollController = Add<SearchUserScrollController>(searchUsers, "scrollController")).cellViewPrefab = Cell<UserItemView>(150);
            (userCell.currentUserTag = Child(userCell.gameObject, "currentUserTag")).SetActive(false);
            (friendList.scrollController = Add<FriendListScrollController>(friendList, "scrollController")).cellViewPrefab = Cell<FriendItemView>(150);
            var league = menu.leagueUI = Add<LeagueUI>(menu, "leagueUI");
            league.gameObject.AddComponent<Canvas>();
            league.leagueTimer = Add<LeagueTimer>(league, "leagueTimer");
            // Only the days text of the league timer is set, under a daysContainer child.
            league.leagueTimer.timerValues = new LeagueTimer.TimeContainer { days = Add<TextMeshProUGUI>(Child(league.leagueTimer.gameObject, "daysContainer").transform, "days") };
            var avatarShop = menu.avatarShopUI = Add<AvatarShopUI>(menu, "avatarShopUI");
            avatarShop.gameObject.AddComponent<Canvas>();
            // One tab image per AvatarPartType value, each named after that value.
            avatarShop.ButtonAvatars = ((AvatarPartType[]) Enum.GetValues(typeof(AvatarPartType)))
                .Select(type => new AvatarShopUI.ButtonAvatar { Image = Add<Image>(avatarShop, type.ToString()), Type = type }).ToList();
            // Delegate.CreateDelegate binds to the avatarShop instance method whose name equals
            // the enum value's name. If AvatarShopUI has no parameterless void method of that
            // name, it throws ArgumentException.
            foreach (var tab in avatarShop.ButtonAvatars)
                tab.Image.gameObject.AddComponent<Button>().onClick.AddListener((UnityAction) Delegate.CreateDelegate(typeof(UnityAction), avatarShop, tab.Type.ToString()));
            var avatarPopup = avatarShop.AvatarPopup = Add<AvatarPopup>(avatarShop, "AvatarPopup");
            // Four preview avatars, groupAvatar0 … groupAvatar3. Each one's button calls its
            // Preview, a tap on the popup itself calls DeactivatePanel, and the popup starts
            // hidden.
            avatarPopup.Avatars = Enumerable.Range(0, 4).Select(i => Add<GroupAvatar>(avatarPopup, "groupAvatar" + i)).ToList();
            foreach (var groupAvatar in avatarPopup.Avatars) groupAvatar.gameObject.AddComponent<Button>().onClick.AddListener(groupAvatar.Preview);
            avatarPopup.gameObject.AddComponent<Button>().onClick.AddListener(avatarPopup.DeactivatePanel);
            avatarPopup.gameObject.SetActive(false);
            var avatarCell = Template<AvatarShopCellView>();
            // A row template with three ShopAvatar cells. The AvatarShopScrollControllers get it
            // after home is deserialised.
            avatarCell.rowCellViews = Enumerable.Range(0, 3).Select(i => Add<ShopAvatar>(avatarCell, "shopAvatar" + i)).ToArray();
            // Concat<FeatureAvatar> treats the row's ShopAvatars and the popup's GroupAvatars
            // alike, and each gets its own UserAvatarView child named Avatar.
            foreach (var feature in avatarCell.rowCellViews.Concat<FeatureAvatar>(avatarPopup.Avatars)) feature.Avatar = Add<UserAvatarView>(feature, "Avatar");
            // The row template is deserialised only after its cells and avatars exist.
            EngineHost.Deserialize(avatarCell.gameObject);
            (menu.gameStatusUI = Add<GameStatusUI>(menu, "gameStatusUI")).gameObject.AddComponent<CanvasGroup>();
            // The game status page gets its own question screen, separate from the group game's.
            menu.gameStatusUI.questionUI = Questions(menu.gameStatusUI);
            (menu.gameStatusUI.getReadyUI = Add<GetReadyUI>(menu.gameStatusUI, "getReadyUI")).categoryCard = Add<Sysavan.Presentation.HomePage.Home.SelectGameCategory.CategoryCard>(menu.gameStatusUI.getReadyUI, "categoryCard");
            // Adds the reward page with its Won, Tied and Lost popups and their show and hide
            // clips.
            Reward(menu.gameStatusUI);
            // The chat's popup menu holds three buttons, block, report and clear. Each is named by
            // its key and has a TextMeshPro label child carrying the shown text.
            var chatMenu = (menu.gameStatusUI.chatUI = Add<GameChatUI>(menu.gameStatusUI, "chatUI")).popupMenu = Add<PopupMenu>(menu.gameStatusUI.chatUI, "popupMenu");
            chatMenu.menuItems = new[] { ("block", "مسدود کردن"), ("report", "گزارش کردن"), ("clear", "پاک کردن گفتگو") }.Select(item =>
            {
                var button = Add<Button>(chatMenu, item.Item1);
                Add<TextMeshProUGUI>(button, "text").text = item.Item2;
                return button;
            }).ToArray();
            // League tabs: daily, weekly and monthly, each a child holding only a CanvasGroup.
            Tabs(league, out league.pageNavigation, out league.tabContainer,
                Add<CanvasGroup>(league, "daily"), Add<CanvasGroup>(league, "weekly"), Add<CanvasGroup>(league, "monthly"));

            // The review dialog is passed along because its rating stars are built in Settings.
            Settings(home.settingsUI, review);
            Groups(home, groupProfile, browse, group);
            // Settings and Groups must run before this Deserialize, and the rest of the method
            // after it.
            EngineHost.Deserialize(home.gameObject);
            // Most names SettingsPanels looks up are not created by Settings, so it runs after the
            // Deserialize of home.
            SettingsPanels(home.settingsUI);
            // These two prefabs come from fields read after the Deserialize of home. Their item
            // views' currentUserTag is then hidden, as with the search users cell.
            EngineHost.Deserialize(group.groupGameUI.groupGameSelectUsersUIPrefab.gameObject);
            EngineHost.Deserialize(group.groupGameUI.groupGameSearchUsersUIPrefab.gameObject);
            (group.groupGameUI.groupGameSelectUsersUIPrefab.itemViewPrefab.currentUserTag = Child(group.groupGameUI.groupGameSelectUsersUIPrefab.itemViewPrefab.gameObject, "currentUserTag")).SetActive(false);
            (group.groupGameUI.groupGameSearchUsersUIPrefab.itemViewPrefab.currentUserTag = Child(group.groupGameUI.groupGameSearchUsersUIPrefab.itemViewPrefab.gameObject, "currentUserTag")).SetActive(false);
            // Nested prefabs are deserialised one level at a time. Each step reads a field on the
            // object the previous step deserialised: status item, then its item, then the user
            // info view.
            EngineHost.Deserialize(groupGameStatus.itemViewPrefab.gameObject);
            EngineHost.Deserialize(groupGameStatus.itemViewPrefab.itemViewPrefab.gameObject);
            var groupGameUser = groupGameStatus.itemViewPrefab.itemViewPrefab.groupGameUserInfoViewPrefab;
            EngineHost.Deserialize(groupGameUser.gameObject);
            // Three stars, star0 … star2, under the user info view's starsContainer.
            groupGameUser.starImages = Enumerable.Range(0, 3).Select(i => Add<Image>(groupGameUser.starsContainer, "star" + i)).ToArray();
            // GetComponentsInChildren(true) also finds inactive scrollers, so every avatar shop
            // scroller under the shop gets the same row template.
            foreach (var avatarScroller in avatarShop.GetComponentsInChildren<AvatarShopScrollController>(true)) avatarScroller.cellViewPrefab = avatarCell;
            // Runs after all the Deserialize calls above, so the widgets they assigned are
            // covered.
            Localize(home.gameObject);
            var historyItem = statistics.pageNavigation.pages[0].GetComponent<HistoryUI>().historyItemViewPrefab;
            // UnityEventTools.AddPersistentListener stores the Select call in the button's
            // serialised onClick, unlike AddListener, which keeps it at runtime only.
            UnityEventTools.AddPersistentListener(historyItem.gameObject.AddComponent<Button>().onClick, historyItem.Select);
            var shop = (ShopUI) rootPages[0];
            EngineHost.Deserialize(shop.coinPackGroupPrefab.gameObject);
            var shopItemView = shop.coinPackGroupPrefab.itemViewPrefab;
            // Four unit categories with empty icon arrays. StickerPack has an empty unit name.
            shopItemView.categories = new[] { (ShopItemCategory.CoinsPack, "سکه"), (ShopItemCategory.EnergyPack, "انرژی"),
                    (ShopItemCategory.VipPack, "روز"), (ShopItemCategory.StickerPack, "") }
                .Select(c => new ShopItemView.CategoryModel { category = c.Item1, unitName = c.Item2, icons = new Sprite[0] }).ToArray();
            // The same item view object is assigned to the energy, one-time offer, sticker and VIP
            // group prefabs.
            foreach (var groupView in new[] { shop.energyPackGroupPrefab, shop.oneTimeOfferPackGroupPrefab, shop.stickerPackGroupPrefab, shop.vipPackGroupPrefab })
                groupView.itemViewPrefab = shopItemView;
            menu.currentUserTurnGameListView.gameItemViewPrefab = Template<CurrentUserTurnGameItemView>();
            menu.competitorUserTurnGameListView.gameItemViewPrefab = Template<CompetitorUserTurnGameItemView>();
            menu.finishedGameListView.gameItemViewPrefab = Template<FinishedGameItemView>();
            var roundListView = menu.gameStatusUI.roundListUI.roundListView;
            // GetChild(0) is the text child, the only name passed to Template.
            roundListView.prefabs.userTurnStateView = Template("userTurnStateView", "text");
            roundListView.prefabs.userTurnStateView.GetChild(0).gameObject.AddComponent<TextMeshProUGUI>();
            // The answer result state template has three children: first, second and third.
            roundListView.prefabs.answerResultTurnStateView = Template("answerResultTurnStateView", "first", "second", "third");
            roundListView.prefabs.answerResultIndicator.gameObject.AddComponent<Button>();
            var indicator = menu.gameStatusUI.getReadyUI.questionIndicator;
            // Three question lights are added before the indicator is deserialised.
            indicator.questionLights = new[] { "first", "second", "third" }.Select(name => Add<QuestionLight>(indicator, name)).ToArray();
            EngineHost.Deserialize(indicator.gameObject);
            // Pages below home start inactive except the five root pages. The filter on home drops
            // HomePageUI if it shows up among the Page components.
            foreach (var page in home.GetComponentsInChildren<Page>(true).Except(rootPages).Where(page => page != home))
                page.gameObject.SetActive(false);
            // Dialog boxes below home also start inactive.
            foreach (var dialogBox in home.GetComponentsInChildren<DialogBox>(true))
                dialogBox.gameObject.SetActive(false);

            var general = Tutorial<GeneralGameMenuUITutorial>(tutorialManager, "GameMenuUI_General_Tutorial");
            general.coinsHeaderButton = home.header.coinsButton;
            general.changeDisplayNameButton = menu.userInfoView.displayNameButton;
            var secondRankedMatch = Tutorial<SecondRankedMatchTutorial>(tutorialManager, "SelectGameTypeUI_SecondRankedMatch_Tutorial");
            secondRankedMatch.energiesHeaderButton = home.header.energyButton;
            secondRankedMatch.rankedMatchButton = menu.selectGameTypeUI.energyRankedMatchButton;
            // A pulse curve: 1 at time 0, up to 1.2 at 0.3, and back to 1 at 0.6.
            secondRankedMatch.rankedMatchButtonIconAnimation = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.3f, 1.2f), new Keyframe(0.6f, 1));
            general.coinsHeaderTextbox = Textbox(general, "coinsHeaderTextbox", "سکه‌هات اینجاست. با سکه بازی می‌کنی و کمک می‌گیری.");
            general.changeDisplayNameTextbox = Textbox(general, "changeDisplayNameTextbox", "اسمت رو عوض کن تا دوستات پیدات کنن.");
            secondRankedMatch.energiesHeaderTextbox = Textbox(secondRankedMatch, "energiesHeaderTextbox", "انرژی‌هات اینجاست. هر بازی رتبه‌ای یک انرژی می‌خواد و انرژی کم‌کم پر می‌شه.");
            secondRankedMatch.rankedMatchTextbox = Textbox(secondRankedMatch, "rankedMatchTextbox", "حالا با انرژی یک بازی رتبه‌ای دیگه شروع کن.");
            // One SimpleTutorial per Tutorials entry, in order, so steps[i] is the step with id
            // Tutorials[i].id.
            var steps = Tutorials.Select(t => Tutorial<SimpleTutorial>(tutorialManager, t.id, t.text)).ToArray();
            // The manager's list holds the twelve simple steps followed by the general and second
            // ranked match steps, fourteen in all.
            tutorialManager.tutorials = steps.Append<Tutorial>(general).Append(secondRankedMatch).ToArray();
            // Maps a bottom bar enum value to the Button on that index's object in the buttons
            // array.
            Button Tab(BottomNavigation.Button tab) => bottomNavigation.buttons[(int) tab].GetComponent<Button>();
            // Index for index with steps, so there are twelve entries. Entries 4 (view answers)
            // and 9 (shop purchase) are null and get no target. Entries 3 and 11 are the step's
            // own dim button, so a tap anywhere on the dim ends the step. Adding a row to
            // Tutorials needs a matching entry here, or the loop below throws
            // IndexOutOfRangeException.
            var targets = new[] { menu.newGameButton, menu.selectGameTypeUI.energyRankedMatchButton.button, menu.gameStatusUI.roundListUI.statusButton.playButtonView.button,
                steps[3].dim.button, null, home.header.backButton, menu.newGameButton, menu.userInfoView.avatarViewButton, Tab(BottomNavigation.Button.Shop), null,
                Tab(BottomNavigation.Button.Home), steps[11].dim.button };
            // if (targets[i]) uses UnityEngine.Object's bool conversion, so null entries are
            // skipped.
            for (var i = 0; i < steps.Length; i++)
                if (targets[i])
                {
                    // A step's tap target, pointer anchor and text box anchor all share its one
                    // target button.
                    steps[i].targetButtons = new[] { targets[i] };
                    steps[i].pointerTarget = steps[i].textboxTarget = targets[i].GetComponent<RectTransform>();
                    // A step whose target is its own dim button gets no transparentTargets. For
                    // example step 0 gets newGameButton's object, but step 3 gets none.
                    if (targets[i] != steps[i].dim.button) steps[i].transparentTargets = new[] { targets[i].gameObject };
                }
        }

        // Settings: the account pages side by side (each hides the others), the dropdown's options, report categories,
        // the FAQ, the quiz review states' art and titles, the rating stars.
        static void Settings(SettingsUI settings, ReviewDialogBox review)
        {
            // The change email, change password and register email pages are children of the
            // account page, not of the manage page that references them.
            var account = settings.accountSettingUI = Add<AccountSettingUI>(settings, "accountSettingUI");
            var manage = account.manageAccountUI = Add<ManageAccountUI>(account, "manageAccountUI");
            manage.changeEmailUI = Add<ChangeEmailUI>(account, "changeEmailUI");
            manage.changePasswordUI = Add<ChangePasswordUI>(account, "changePasswordUI");
            manage.registerEmailUI = Add<RegisterEmailUI>(account, "registerEmailUI");
            var chat = settings.chatSettingsUI = Add<ChatSettingsUI>(settings, "chatSettingsUI");
            // Three options in this order: everyone, friends only, nobody.
            chat.friendlyGameStateSliderDropDown = Add<TMP_Dropdown>(chat, "friendlyGameStateSliderDropDown");
            chat.friendlyGameStateSliderDropDown.options = new[] { "همه", "فقط دوستان", "هیچ‌کس" }.Select(text => new TMP_Dropdown.OptionData(text)).ToList();
            settings.reportsUnreadCounter = Add<Sysavan.Core.Views.Counter>(settings, "reportsUnreadCounter");
            var report = settings.reportSettingsUI = Add<ReportSettingsUI>(settings, "reportSettingsUI");
            // One button per ReportType value, named after it, with its own unread counter child.
            // Each button is placed under the categoryPanel child.
            report.categoryPanel = Child(report.gameObject, "categoryPanel").transform;
            report.categoryMaps = ((Sysavan.Domain.Enums.ReportType[]) Enum.GetValues(typeof(Sysavan.Domain.Enums.ReportType))).Select(type =>
            {
                var button = Add<Button>(report.categoryPanel, type.ToString());
                return new ReportSettingsUI.CategoryMap { button = button, category = type, unreadCounter = Add<Sysavan.Core.Views.Counter>(button, "unreadCounter") };
            }).ToArray();
            settings.faqSettingsUI = Add<FAQSettingsUI>(settings, "faqSettingsUI");
            // Two topics: the first has one question and answer pair, the second has two. Each
            // tuple becomes a FAQModel with its own array of pairs.
            settings.faqSettingsUI.faqs = new[]
            {
                ("حساب کاربری", new[] { ("چطور حسابم رو روی گوشی دیگه داشته باشم؟", "از تنظیمات، حساب کاربری، ایمیل و کلمه عبور ثبت کن و با اونها وارد شو.") }),
                ("بازی", new[] { ("سکه از کجا بیارم؟", "با بردن بازی‌ها، جایزه روزانه و فروشگاه."), ("چطور سوال طرح کنم؟", "از تنظیمات، طرح سوال. اگه سوالت تایید بشه سکه می‌گیری.") })
            }.Select(topic => new FAQSettingsUI.FAQModel { topic = topic.Item1, items = topic.Item2
                .Select(pair => new FAQSettingsUI.FAQModel.QuestionAnswerPair { question = pair.Item1, answer = pair.Item2 }).ToArray() }).ToArray();
            var quiz = settings.createQuizSettingsUI = Add<CreateQuizSettingsUI>(settings, "createQuizSettingsUI");
            quiz.questionInputField = Add<TMP_InputField>(quiz, "questionInputField");
            // The input field's text component is an RTLTextMeshPro child named m_TextComponent.
            quiz.questionInputField.textComponent = Add<RTLTMPro.RTLTextMeshPro>(quiz.questionInputField, "m_TextComponent");
            // The three titles are written out by hand, while Sprites gives one sprite per
            // VerificationState name.
            quiz.verificationStatusTitles = new[] { "در انتظار بررسی", "تایید شده", "رد شده" };
            quiz.verificationStatusBackgroundSprites = Sprites("background");
            quiz.verificationStatusIconSprites = Sprites("icon");
            quiz.quizItemViewPrefab = Template<QuizItemView>();
            // Each Sprites call makes new Sprite objects, so the item template's arrays are
            // separate from the detail panel's.
            quiz.quizItemViewPrefab.statusBackgroundSprites = Sprites("background");
            quiz.quizItemViewPrefab.statusIconSprites = Sprites("icon");
            // Five stars, star1 … star5, each with an Image, a Button, a UIShiny and the
            // ReviewStar that goes into review.stars.
            review.stars = Enumerable.Range(1, 5).Select(i =>
            {
                var star = Child(review.gameObject, "star" + i);
                star.AddComponent<Image>();
                star.AddComponent<Button>();
                star.AddComponent<Coffee.UIExtensions.UIShiny>();
                return star.AddComponent<ReviewStar>();
            }).ToArray();
        }

        // The settings pages' panels hold their lists, inputs and texts (a page shows one panel at a time).
        static void SettingsPanels(SettingsUI settings)
        {
            // Nest's Transform.Find searches only direct children of the page. A panel must
            // therefore be filled before it is itself moved into another panel. For example,
            // reportScrollRect gets its list container before it moves into viewerPanel, and
            // categoryListViewPanel and quizDefinitionPanel are filled before creatorPanel takes
            // them.
            Nest(settings.faqSettingsUI, "topicListViewPanel", "topicListViewContainer");
            Nest(settings.faqSettingsUI, "questionListViewPanel", "questionListViewContainer");
            Nest(settings.faqSettingsUI, "questionViewer", "questionViewerText");
            Nest(settings.reportSettingsUI, "cooldownTimerContainer", "cooldownTimerText");
            Nest(settings.reportSettingsUI, "reportScrollRect", "reportListViewContainer");
            Nest(settings.reportSettingsUI, "viewerPanel", "reportListViewPanel", "reportScrollRect", "reportSubmitInputField", "cooldownTimerContainer");
            var quiz = settings.createQuizSettingsUI;
            Nest(quiz, "menuPanel", "createMenuButton", "viewMenuButton");
            Nest(quiz, "categoryListViewPanel", "categoryListViewContainer", "creatorZeroResultFoundGameObject");
            Nest(quiz, "quizDefinitionPanel", "questionInputField", "choice1InputField", "choice2InputField", "choice3InputField", "choice4InputField", "submitQuestionButton");
            Nest(quiz, "creatorPanel", "categoryListViewPanel", "quizDefinitionPanel");
            Nest(quiz, "quizListViewPanel", "quizListViewContainer", "viewerZeroResultFoundGameObject");
            Nest(quiz, "quizDetailPanel", "questionText", "rejectedReasonText", "verificationStatusBackgroundImage", "verificationStatusIconImage", "verificationStatusText");
            Nest(quiz, "viewerPanel", "quizListViewPanel", "quizDetailPanel");
        }

        /// <summary>
        /// Moves the named direct children of the page under the named panel, another direct child.
        /// SetParent(parent, false) keeps each child's local position, rotation and scale. If
        /// either name is not found, Find returns null and SetParent throws NullReferenceException.
        /// </summary>
        static void Nest(Component page, string panel, params string[] children)
        {
            var parent = page.transform.Find(panel);
            foreach (var child in children) page.transform.Find(child).SetParent(parent, false);
        }

        /// <summary>
        /// One new Sprite per VerificationState name, named prefix plus name. For a state named
        /// Accepted, Sprites("icon") would give a sprite named iconAccepted.
        /// </summary>
        static Sprite[] Sprites(string name) =>
            Enum.GetNames(typeof(Sysavan.Domain.Enums.VerificationState)).Select(state => new Sprite { name = name + state }).ToArray();

        // Groups: the group dialogs, the editors' dropdown options and steppers (the profile edits with its own editor),
        // the list cells' heights, the chat's scroller and its event views; the group page opens on its chat.
        static void Groups(Component home, GroupProfileUI profile, BrowseGroupUI browse, GroupUI group)
        {
            Prefab<GroupBadgeDialogBox>("Dialogs/GroupBadgeDialogBox");
            Prefab<GroupMemberDialogBox>("Dialogs/GroupMemberDialogBox");
            Prefab<RequestJoiningDialogBox>("Dialogs/RequestJoiningDialogBox");
            var stickers = Prefab<StickerDialogBox>("Dialogs/StickerDialogBox");
            (stickers.stickerScroller = Add<StickerDialogBoxScrollController>(stickers, "stickerScroller")).gameObject.AddComponent<EnhancedScroller>();
            var row = stickers.stickerScroller.stickerRowViewPrefab = Cell<StickerRowView>(100);
            row.cellViews = Enumerable.Range(1, 4).Select(i => Add<StickerCellView>(row, "sticker" + i)).ToArray();

            // The profile page's editor is created under home, not under the profile. It gets the
            // same dropdowns and steppers as the browse page's editor in the loop below.
            profile.groupEditorUI = Add<GroupEditorUI>(home, "groupEditorUI");
            foreach (var editor in new[] { profile.groupEditorUI, browse.GetComponentInChildren<GroupEditorUI>(true) })
            {
                editor.joinStateDropdown = Add<TMP_Dropdown>(editor, "joinStateDropdown");
                // Options follow the order Enum.GetValues returns, which is sorted by underlying
                // value, with each label from GetDisplayName.
                editor.joinStateDropdown.options = Enum.GetValues(typeof(GroupJoiningState)).Cast<Enum>().Select(s => new TMP_Dropdown.OptionData(s.GetDisplayName())).ToList();
                editor.provinceDropdown = Add<TMP_Dropdown>(editor, "provinceDropdown");
                // The "all provinces" entry is prepended, so the value at position k of
                // Enum.GetValues(Province) sits at option index k + 1.
                editor.provinceDropdown.options = Enum.GetValues(typeof(Province)).Cast<Enum>().Select(p => p.GetDisplayName())
                    .Prepend("همه استان‌ها").Select(p => new TMP_Dropdown.OptionData(p)).ToList();
                editor.minLevelStepper = Add<Stepper>(editor, "minLevelStepper");
                // Minimum level starts at and cannot go below 1. The score stepper moves in steps
                // of 100 up to 10000.
                editor.minLevelStepper.minValue = editor.minLevelStepper.defaultValue = 1;
                editor.minScoreStepper = Add<Stepper>(editor, "minScoreStepper");
                editor.minScoreStepper.step = 100;
                editor.minScoreStepper.maxValue = 10000;
            }
            // Both group searches get a scroller with 150-high group rows. The profile's member
            // list gets 150-high member rows.
            foreach (var search in new[] { browse.GetComponentInChildren<SearchGroupUI>(true), group.searchGroupUI })
                (search.scrollController = Add<SearchGroupScrollController>(search, "scrollController")).cellViewPrefab = Cell<Sysavan.Presentation.HomePage.Groups.Browse.Search.GroupItemView>(150);
            (profile.scrollController = Add<GroupProfileScrollController>(profile, "scrollController")).cellViewPrefab = Cell<GroupMemberItemView>(150);

            var chat = group.GetComponentInChildren<GroupChatUI>(true);
            var scroller = chat.scroller = Add<GroupChatScrollController>(chat, "scroller");
            scroller.gameObject.AddComponent<EnhancedScroller>();
            // _viewPrefab is a private field, so it is read by reflection.
            // Activator.CreateInstance with nonPublic true also accepts a non-public parameterless
            // constructor.
            var views = typeof(GroupChatScrollController).GetField("_viewPrefab", BindingFlags.Instance | BindingFlags.NonPublic);
            var prefabs = Activator.CreateInstance(views.FieldType, true);
            // Each name must match a public field on the prefab set's type, because GetField
            // without flags finds public members only. A wrong name gives null and a
            // NullReferenceException.
            foreach (var name in new[] { "currentUserStickerMessage", "currentUserTextMessage", "otherUserStickerMessage", "otherUserTextMessage" })
            {
                var field = views.FieldType.GetField(name);
                // Each message view is a standalone asset object whose component type is the
                // field's type. It is 150 high and deserialised before being stored.
                var view = (Component) EngineHost.MakeAsset(new GameObject(name)).AddComponent(field.FieldType);
                view.gameObject.AddComponent<LayoutElement>().minHeight = 150;
                EngineHost.Deserialize(view.gameObject);
                field.SetValue(prefabs, view);
            }
            // Event rows are 80 high, except join requests at 188 and donation requests at 200.
            var singles = new (GroupEventType, GroupEventView)[]
            {
                (GroupEventType.RequestJoining, Cell<RequestJoinGroupEventView>(188)), (GroupEventType.JoiningResult, Cell<JoinResultGroupEventView>(80)),
                (GroupEventType.Join, Cell<JoinGroupEventView>(80)), (GroupEventType.Left, Cell<LeftGroupEventView>(80)),
                (GroupEventType.ChangedRole, Cell<ChangeRoleGroupEventView>(80)), (GroupEventType.Kicked, Cell<KickGroupEventView>(80)),
                (GroupEventType.RequestDonation, Cell<RequestDonationGroupEventView>(200)),
                (GroupEventType.GroupGameSearching, Cell<GameSearchStartedGroupEventView>(80)),
                (GroupEventType.GroupGameStopSearching, Cell<GameSearchStoppedGroupEventView>(80)),
                (GroupEventType.GroupGameStarted, Cell<GameStartedGroupEventView>(80))
            }.Select(p => new GroupChatViewPrefab { type = p.Item1, view = p.Item2 }).ToArray();
            foreach (var single in singles) EngineHost.Deserialize(single.view.gameObject);
            // The prefab set is held as object, so if its type is a struct, SetValue writes into
            // the same box that is stored on the scroller in the next line.
            views.FieldType.GetField("singleViewPrefabs").SetValue(prefabs, singles);
            views.SetValue(scroller, prefabs);
            // Group tabs were search then chat, so buttons[1] opens the group page on its chat.
            group.tabContainer.defaultSelection = group.tabContainer.buttons[1];
        }

        // Rankings: users and groups tabs, each with its criteria tab bar, list and "top / near me" dropdown.
        static void Ranking(RankingDialogBox ranking, GroupProfileUI groupProfile)
        {
            ranking.groupProfileUI = groupProfile;
            var users = Add<CanvasGroup>(ranking, "users");
            var groups = Add<CanvasGroup>(ranking, "groups");
            // The outer users and groups tabs. Their navigation and tab bar are renamed after
            // their fields, because Tabs names them pageNavigation and tabContainer.
            Tabs(ranking, out ranking.pageNavigationParent, out ranking.tabContainerParent, users, groups);
            ranking.pageNavigationParent.name = "pageNavigationParent";
            ranking.tabContainerParent.name = "tabContainerParent";
            ranking.tabContainer = Add<TabContainer>(users, "tabContainer");
            ranking.tabContainer.buttons = new[] { "level", "score", "donate" }.Select(name => Add<TabButton>(ranking.tabContainer, name)).ToArray();
            // ScoreUserSubRankingUIIndex must index into the level, score, donate order above.
            ranking.tabContainer.defaultSelection = ranking.tabContainer.buttons[RankingDialogBox.ScoreUserSubRankingUIIndex];
            ranking.groupTabContainer = Add<TabContainer>(groups, "tabContainer");
            ranking.groupTabContainer.buttons = new[] { "score", "wins" }.Select(name => Add<TabButton>(ranking.groupTabContainer, name)).ToArray();
            ranking.groupTabContainer.defaultSelection = ranking.groupTabContainer.buttons[0];
            ranking.UserScrollController = Add<UserRankingListScrollController>(users, "UserScrollController");
            ranking.GroupScrollController = Add<GroupRankingListScrollController>(groups, "GroupScrollController");
            ranking.Dropdown = Add<TMP_Dropdown>(users, "Dropdown");
            ranking.GroupDropdown = Add<TMP_Dropdown>(groups, "GroupDropdown");
            // Both dropdowns get the same two options: top, and near me.
            ranking.Dropdown.options = ranking.GroupDropdown.options =
                new[] { "برترین‌ها", "نزدیک من" }.Select(text => new TMP_Dropdown.OptionData(text)).ToList();
        }

        /// <summary>
        /// A standalone cell template whose LayoutElement minHeight is the row height, for example
        /// 150 for user and group rows.
        /// </summary>
        static T Cell<T>(float height) where T : Component
        {
            var cell = Template<T>();
            cell.gameObject.AddComponent<LayoutElement>().minHeight = height;
            return cell;
        }

        // The question screen's four-choice game (categories 0–16): its RTL question text, four options wired to Select,
        // and, for the answers' view mode, the four-choice card of those categories.
        static Sysavan.Presentation.HomePage.Home.Questions.QuestionUI Questions(Component parent)
        {
            // The tutorial, the category controller and the view controller are all linked back to
            // this QuestionUI.
            var questionUI = Add<Sysavan.Presentation.HomePage.Home.Questions.QuestionUI>(parent, "questionUI");
            (questionUI.Tutorial = Add<Sysavan.MiniGames.Tutorial.Tutorial>(questionUI, "Tutorial")).QuestionUI = questionUI;
            var controller = questionUI.SelectCategory = Add<Sysavan.MiniGames.CategoriesController>(questionUI, "SelectCategory");
            controller.QuestionUI = questionUI;
            controller.Timer = Add<Sysavan.MiniGames.Timer>(controller, "Timer");
            controller.Hint = Add<Sysavan.MiniGames.Hint>(controller, "Hint");
            var game = controller.Multichoice = Add<Sysavan.MiniGames.Multichoices.Multichoice>(controller, "Multichoice");
            game.Question = Add<Sysavan.MiniGames.Multichoices.QuestionMultichoice>(game, "Question");
            game.Question.Text = Add<RTLTMPro.RTLTextMeshPro>(game.Question, "Text");
            // Four options, option1 … option4. Each gets a Button whose runtime listener calls its
            // Select, plus an Image, an Animator and a link back to the game.
            game.Options = Enumerable.Range(1, 4).Select(i =>
            {
                var option = Add<Sysavan.MiniGames.Multichoices.Option>(game, "option" + i);
                (option.Button = option.gameObject.AddComponent<Button>()).onClick.AddListener(option.Select);
                option.Image = option.gameObject.AddComponent<Image>();
                option.Animator = option.gameObject.AddComponent<Animator>();
                option.MultiChoice = game;
                return option;
            }).ToList();
            // The view mode steps through answered questions with Next and Previous buttons.
            var view = questionUI.ViewController = Add<Sysavan.MiniGames.View.ViewController>(questionUI, "ViewController");
            view.QuestionUI = questionUI;
            (view.NextButton = Add<Button>(view, "NextButton")).onClick.AddListener(view.NextQuestion);
            (view.PreviousButton = Add<Button>(view, "PreviousButton")).onClick.AddListener(view.PreviousQuestion);
            Add<Sysavan.MiniGames.View.TimerView>(view, "TimerView");
            // One card template serves every category below.
            var card = Template<Sysavan.MiniGames.View.MultichoiceView>();
            card.Question = Add<RTLTMPro.RTLTextMeshPro>(card, "Question");
            // AnswerKey is the letter's offset from 'A': 'A' gives 0, and 'C' gives 'C' - 'A' = 2.
            // Every option also gets its own true and false sprites.
            card.Options = "ABCD".Select(letter => new Sysavan.MiniGames.View.MultichoiceView.Option
            {
                Image = Add<Image>(card, "option" + letter), AnswerKey = (MultipleChoice) (letter - 'A'), True = new Sprite { name = "true" }, False = new Sprite { name = "false" }
            }).ToList();
            foreach (var option in card.Options) option.Text = Add<TextMeshProUGUI>(option.Image, "text");
            // ReportButton is read after the card's Deserialize, and gets a persistent listener
            // that opens the question report dialog.
            EngineHost.Deserialize(card.gameObject);
            UnityEventTools.AddPersistentListener(card.ReportButton.onClick, card.OpenQuestionReportDialogBox);
            // Seventeen entries, for categories 0 to 16, and all of them share the same card.
            view.CategoriesDetails = Enumerable.Range(0, 17).Select(category =>
                new Sysavan.MiniGames.View.ViewController.CategoryDetails { Category = (Category) category, GameView = card }).ToList();
            MiniGames(controller, view);
            return questionUI;
        }

        // The reward page: its three popups (the experience text in its own box) and the animator whose show and hide clips
        // end with the page's animation events.
        static void Reward(GameStatusUI status)
        {
            var reward = status.rewardUI = Add<Sysavan.Presentation.HomePage.Home.GameReward.GameRewardUI>(status, "rewardUI");
            // The Animator's runtimeAnimatorController is also kept as controller, which collects
            // the clips below.
            var controller = reward.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
            foreach (var result in new[] { "Won", "Tied", "Lost" })
            {
                // Popups are named wonPopup, tiedPopup and lostPopup. The experience text sits
                // inside an experienceBox child.
                var popup = Add<Sysavan.Presentation.HomePage.Home.GameReward.GameRewardPopup>(reward, result.ToLower() + "Popup");
                popup.experienceText = Add<TextMeshProUGUI>(Child(popup.gameObject, "experienceBox").transform, "experienceText");
                // The popup is stored in the public GameRewardUI field whose name equals the popup
                // object's name.
                typeof(Sysavan.Presentation.HomePage.Home.GameReward.GameRewardUI).GetField(popup.name).SetValue(reward, popup);
                foreach (var (show, end) in new[] { (true, "OnAnimationEvent_EndShow"), (false, "OnAnimationEvent_EndHide") })
                {
                    // Each clip is 0.5 long and fires its end event at that time. For Tied,
                    // ShowTied ends with OnAnimationEvent_EndShow and HideTied with
                    // OnAnimationEvent_EndHide, and both entries are keyed ShowTied with show true
                    // or false.
                    var clip = new AnimationClip { name = (show ? "Show" : "Hide") + result, length = 0.5f };
                    clip.AddEvent(new AnimationEvent { functionName = end, time = clip.length });
                    controller.transitions.Add(("Show" + result, show, clip));
                }
            }
        }

        /// <summary>
        /// Adds a component of type T to the child named name under the parent's object.
        /// </summary>
        static T Add<T>(Component parent, string name) where T : Component
        {
            return Child(parent.gameObject, name).AddComponent<T>();
        }

        /// <summary>
        /// A standalone asset object, outside the scene tree. Without a name it takes the type's
        /// name, so Template&lt;QuizItemView&gt;() is named QuizItemView.
        /// </summary>
        static T Template<T>(string name = null) where T : Component
        {
            return EngineHost.MakeAsset(new GameObject(name ?? typeof(T).Name)).AddComponent<T>();
        }

        /// <summary>
        /// A standalone asset with the named children in the given order. The cast expects its
        /// transform to be a RectTransform.
        /// </summary>
        static RectTransform Template(string name, params string[] children)
        {
            var template = EngineHost.MakeAsset(new GameObject(name));
            foreach (var child in children) Child(template, child);
            return (RectTransform) template.transform;
        }

        /// <summary>
        /// Adds a pageNavigation and a tabContainer child to the page, with one tab button per
        /// page, in the same order and named after the page's object. The first tab is the default.
        /// </summary>
        static void Tabs(Component page, out PageNavigation pageNavigation, out TabContainer tabContainer, params Component[] pages)
        {
            pageNavigation = Add<PageNavigation>(page, "pageNavigation");
            pageNavigation.pages = pages.Select(p => (RectTransform) p.transform).ToArray();
            tabContainer = Add<TabContainer>(page, "tabContainer");
            // A lambda cannot capture an out parameter, so the tab container is copied to a local
            // first.
            var container = tabContainer;
            tabContainer.buttons = pages.Select(p => Add<TabButton>(container, p.name)).ToArray();
            tabContainer.defaultSelection = tabContainer.buttons[0];
        }

        // A tutorial step: its dimmed screen (a tap on it is its button) and, for a simple step, its text box.
        static T Tutorial<T>(TutorialManager manager, string id, string text = null) where T : Tutorial
        {
            var tutorial = Add<T>(manager, id);
            tutorial.id = id;
            tutorial.gameObject.SetActive(false);
            // The dim is enabled at alpha 0.6 with a 0.25 duration. Its button is a child of the
            // step.
            if (tutorial is StandardTutorial standard) standard.dim = new TutorialDim { enabled = true, alpha = 0.6f, duration = 0.25f, button = Add<Button>(tutorial, "button") };
            if (tutorial is SimpleTutorial simple) simple.textbox = Textbox(tutorial, "textbox", text);
            return tutorial;
        }

        /// <summary>
        /// A hidden text box under the step, with a TextMeshPro child named text holding the words.
        /// </summary>
        static TutorialTextbox Textbox(Component tutorial, string name, string text)
        {
            var textbox = Add<TutorialTextbox>(tutorial, name);
            Add<TextMeshProUGUI>(textbox, "text").text = text;
            textbox.gameObject.SetActive(false);
            return textbox;
        }

        // A widget field (counter, tab bar, user card…) that deserialisation pointed at another screen's widget gets its own.
        static void Localize(GameObject root)
        {
            for (var changed = true; changed;)
            {
                changed = false;
                // Each pass takes a fresh list, so widgets added in the previous pass are
                // included. GetFields also returns inherited public fields but not a base class's
                // private ones.
                foreach (var owner in root.GetComponentsInChildren<MonoBehaviour>(true))
                foreach (var field in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var type = field.FieldType;
                    // Only serialised fields are changed, public or [SerializeField], and only
                    // when their type is a concrete non-Page MonoBehaviour from Page's assembly.
                    // The current value must be a component with the same root that lies neither
                    // inside the owner nor above it.
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || !typeof(MonoBehaviour).IsAssignableFrom(type)
                        || typeof(Page).IsAssignableFrom(type) || type.IsAbstract || type.Assembly != typeof(Page).Assembly
                        || !(field.GetValue(owner) is Component widget) || widget.transform.IsChildOf(owner.transform)
                        || owner.transform.IsChildOf(widget.transform) || widget.transform.root != owner.transform.root)
                        continue;
                    // For example, a counter field that points at another screen's counter gets a
                    // new child named after the field, holding a new counter that is then
                    // deserialised.
                    var child = Child(owner.gameObject, field.Name);
                    field.SetValue(owner, child.AddComponent(type));
                    EngineHost.Deserialize(child);
                    changed = true;
                }
            }
        }
    }
}
