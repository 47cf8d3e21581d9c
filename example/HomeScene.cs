// Scene 2 (HomePageUI): the home screen's root objects and the scene data its code reads.
using System;
using System.Linq;
using System.Reflection;
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Tutorials;
using Sysavan.Core.Views.BottomNavigations;
using Sysavan.Core.Views.BottomNavigations.Buttons;
using Sysavan.Core.Views.PageNavigations;
using Sysavan.Core.Views.Tabs;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.Avatars;
using Sysavan.Presentation.HomePage;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.HomePage.Dialogs.DailyRewardDialog;
using Sysavan.Presentation.HomePage.Groups;
using Sysavan.Presentation.HomePage.Groups.Browse;
using Sysavan.Presentation.HomePage.Groups.Browse.Editor;
using Sysavan.Presentation.HomePage.Groups.Browse.Search;
using Sysavan.Presentation.HomePage.Groups.Browse.Search.Profile;
using Sysavan.Presentation.HomePage.Groups.Group;
using Sysavan.Presentation.HomePage.Groups.Group.Chat;
using Sysavan.Presentation.HomePage.Headers;
using Sysavan.Presentation.HomePage.Home;
using Sysavan.Presentation.HomePage.Home.AvatarShop;
using Sysavan.Presentation.HomePage.Home.Friends;
using Sysavan.Presentation.HomePage.Home.Friends.FriendList;
using Sysavan.Presentation.HomePage.Home.Friends.SearchUsers;
using Sysavan.Presentation.HomePage.Home.GameMenu;
using Sysavan.Presentation.HomePage.Home.GameMenu.GameListViews;
using Sysavan.Presentation.HomePage.Home.GameStatus;
using Sysavan.Presentation.HomePage.Settings;
using Sysavan.Presentation.HomePage.Shops;
using Sysavan.Presentation.HomePage.Statistics;
using Sysavan.Presentation.HomePage.Statistics.History;
using Sysavan.Presentation.HomePage.Statistics.Stats;
using Sysavan.Presentation.HomePage.Tutorials;
using Sysavan.Presentation.Notifications;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Example
{
    public static partial class Host
    {
        static readonly string[] Tutorials =
        {
            "GameMenuUI_NewGame_Tutorial", "SelectGameTypeUI_RankedMatch_Tutorial", "GameStatusUI_Play_Tutorial",
            "SelectGameCategoryUI_Tutorials", "GameStatusUI_ViewAnswers_Tutorial", "GameStatusUI_BackToGameMenuUI_Tutorial",
            "GameMenuUI_SecondNewGame_Tutorial", "GameMenuUI_Avatar_Tutorial", "GameMenuUI_NavigateToShop_Tutorial",
            "ShopUI_Purchase_Tutorial", "ShopUI_NavigateToGameMenuUI_Tutorial", "GameMenuUI_FAQ_Tutorial"
        };

        static void HomeScene()
        {
            Prefab<RedeemInviterCodeDialogBox>("Dialogs/RedeemInviterCodeDialogBox");
            Prefab<DailyRewardDialogBox>("Dialogs/DailyRewardDialogBox");
            Prefab<RequestFriendlyGameDialogBox>("Dialogs/RequestFriendlyGameDialogBox");
            Prefab<NewsDialogBox>("Dialogs/NewsDialogBox");
            Prefab<ReviewDialogBox>("Dialogs/ReviewDialogBox");
            Prefab<RunOutOfCoinDialogBox>("Dialogs/RunOutOfCoinDialogBox");
            Prefab<RunOutOfEnergyDialogBox>("Dialogs/RunOutOfEnergyDialogBox");
            Prefab<UserDialogBox>("Dialogs/UserDialogBox");
            Prefab<ProfileDialogBox>("Dialogs/ProfileDialogBox");

            new GameObject("SceneContext").AddComponent<SceneContext>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("AudioPlayer").AddComponent<AudioPlayer>();
            new GameObject("NotificationManager").AddComponent<NotificationManager>();
            var tutorialManager = new GameObject("TutorialManager").AddComponent<TutorialManager>();
            new GameObject("TutorialDirector").AddComponent<TutorialDirector>();

            var home = new GameObject("HomePageUI").AddComponent<HomePageUI>();
            home.pageNavigation = Add<PageNavigation>(home, "pageNavigation");
            var bottomNavigation = home.bottomNavigation = Add<BottomNavigation>(home, "bottomNavigation");
            bottomNavigation.canvasGroup = bottomNavigation.gameObject.AddComponent<CanvasGroup>();
            home.header = Add<Header>(home, "header");
            home.header.canvasGroup = home.header.gameObject.AddComponent<CanvasGroup>();
            bottomNavigation.buttons = new[] { "shop", "statistics", "home", "group", "settings" }.Select(name =>
            {
                var button = Add<BottomNavigationButton>(bottomNavigation, name);
                button.gameObject.AddComponent<Button>();
                button.gameObject.AddComponent<TweenBottomPageNavigationButtonMotion>();
                return button;
            }).ToArray();
            bottomNavigation.defaultSelection = bottomNavigation.buttons[(int) BottomNavigation.Button.Home];

            var statistics = Add<StatisticsUI>(home, "statisticsUI");
            Page[] rootPages = { Add<ShopUI>(home, "shopUI"), statistics, home.homeUI = Add<HomeUI>(home, "homeUI"),
                home.groupContainerUI = Add<GroupContainerUI>(home, "groupContainerUI"), home.settingsUI = Add<SettingsUI>(home, "settingsUI") };
            home.pageNavigation.pages = rootPages.Select(page => (RectTransform) page.transform).ToArray();
            foreach (var page in rootPages) page.gameObject.AddComponent<Canvas>();
            Tabs(statistics, out statistics.pageNavigation, out statistics.tabContainer,
                Add<HistoryUI>(statistics, "historyUI"), Add<StatsUI>(statistics, "statsUI"));

            var groupProfile = Add<GroupProfileUI>(home, "groupProfileUI");
            Prefab<RankingDialogBox>("Dialogs/RankingDialogBox").groupProfileUI = groupProfile;
            var browse = home.groupContainerUI.browseGroupUI = Add<BrowseGroupUI>(home.groupContainerUI, "browseGroupUI");
            var browseSearch = Add<SearchGroupUI>(browse, "searchGroupUI");
            Tabs(browse, out browse.pageNavigation, out browse.tabContainer, Add<GroupEditorUI>(browse, "groupEditorUI"), browseSearch);
            browse.tabContainer.defaultSelection = browse.tabContainer.buttons[1];
            var group = home.groupContainerUI.groupUI = Add<GroupUI>(home.groupContainerUI, "groupUI");
            Tabs(group, out group.pageNavigation, out group.tabContainer,
                group.searchGroupUI = Add<SearchGroupUI>(group, "searchGroupUI"), Add<GroupChatUI>(group, "groupChatUI").gameObject.AddComponent<Canvas>());
            browseSearch.groupProfileUI = group.searchGroupUI.groupProfileUI = group.groupProfileUI = groupProfile;

            var menu = home.homeUI.gameMenuUI = Add<GameMenuUI>(home.homeUI, "gameMenuUI");
            var friends = menu.friendsUI = Add<FriendsUI>(menu, "friendsUI");
            Tabs(friends, out friends.pageNavigation, out friends.tabContainer,
                Add<SearchUsersUI>(friends, "searchUsersUI"), Add<FriendListUI>(friends, "friendListUI"));
            var league = menu.leagueUI = Add<LeagueUI>(menu, "leagueUI");
            league.gameObject.AddComponent<Canvas>();
            var avatarShop = menu.avatarShopUI = Add<AvatarShopUI>(menu, "avatarShopUI");
            avatarShop.gameObject.AddComponent<Canvas>();
            avatarShop.ButtonAvatars = ((AvatarPartType[]) Enum.GetValues(typeof(AvatarPartType)))
                .Select(type => new AvatarShopUI.ButtonAvatar { Image = Add<Image>(avatarShop, type.ToString()), Type = type }).ToList();
            (menu.gameStatusUI = Add<GameStatusUI>(menu, "gameStatusUI")).gameObject.AddComponent<CanvasGroup>();
            Tabs(league, out league.pageNavigation, out league.tabContainer,
                Add<CanvasGroup>(league, "daily"), Add<CanvasGroup>(league, "weekly"), Add<CanvasGroup>(league, "monthly"));

            EngineHost.Deserialize(home.gameObject);
            Localize(home.gameObject);
            var shop = (ShopUI) rootPages[0];
            EngineHost.Deserialize(shop.coinPackGroupPrefab.gameObject);
            var shopItemView = shop.coinPackGroupPrefab.itemViewPrefab;
            shopItemView.categories = new[] { (ShopItemCategory.CoinsPack, "سکه"), (ShopItemCategory.EnergyPack, "انرژی"),
                    (ShopItemCategory.VipPack, "روز"), (ShopItemCategory.StickerPack, "") }
                .Select(c => new ShopItemView.CategoryModel { category = c.Item1, unitName = c.Item2, icons = new Sprite[0] }).ToArray();
            foreach (var groupView in new[] { shop.energyPackGroupPrefab, shop.oneTimeOfferPackGroupPrefab, shop.stickerPackGroupPrefab, shop.vipPackGroupPrefab })
                groupView.itemViewPrefab = shopItemView;
            menu.currentUserTurnGameListView.gameItemViewPrefab = Template<CurrentUserTurnGameItemView>();
            menu.competitorUserTurnGameListView.gameItemViewPrefab = Template<CompetitorUserTurnGameItemView>();
            menu.finishedGameListView.gameItemViewPrefab = Template<FinishedGameItemView>();
            var roundListView = menu.gameStatusUI.roundListUI.roundListView;
            roundListView.prefabs.userTurnStateView = Template("userTurnStateView", "text");
            roundListView.prefabs.userTurnStateView.GetChild(0).gameObject.AddComponent<TextMeshProUGUI>();
            roundListView.prefabs.answerResultTurnStateView = Template("answerResultTurnStateView", "first", "second", "third");
            foreach (var page in home.GetComponentsInChildren<Page>(true).Except(rootPages).Where(page => page != home))
                page.gameObject.SetActive(false);
            foreach (var dialogBox in home.GetComponentsInChildren<DialogBox>(true))
                dialogBox.gameObject.SetActive(false);

            var general = Tutorial<GeneralGameMenuUITutorial>(tutorialManager, "GameMenuUI_General_Tutorial");
            general.coinsHeaderButton = home.header.coinsButton;
            general.changeDisplayNameButton = menu.userInfoView.displayNameButton;
            var secondRankedMatch = Tutorial<SecondRankedMatchTutorial>(tutorialManager, "SelectGameTypeUI_SecondRankedMatch_Tutorial");
            secondRankedMatch.energiesHeaderButton = home.header.energyButton;
            secondRankedMatch.rankedMatchButton = menu.selectGameTypeUI.energyRankedMatchButton;
            tutorialManager.tutorials = Tutorials.Select(id => (Tutorial) Tutorial<SimpleTutorial>(tutorialManager, id))
                .Append(general).Append(secondRankedMatch).ToArray();
            ((SimpleTutorial) tutorialManager.tutorials[0]).targetButtons = new[] { menu.newGameButton };
            ((SimpleTutorial) tutorialManager.tutorials[1]).targetButtons = new[] { menu.selectGameTypeUI.energyRankedMatchButton.button };
        }

        static T Add<T>(Component parent, string name) where T : Component
        {
            return Child(parent.gameObject, name).AddComponent<T>();
        }

        static T Template<T>() where T : Component
        {
            return EngineHost.MakeAsset(new GameObject(typeof(T).Name)).AddComponent<T>();
        }

        static RectTransform Template(string name, params string[] children)
        {
            var template = EngineHost.MakeAsset(new GameObject(name));
            foreach (var child in children) Child(template, child);
            return (RectTransform) template.transform;
        }

        static void Tabs(Component page, out PageNavigation pageNavigation, out TabContainer tabContainer, params Component[] pages)
        {
            pageNavigation = Add<PageNavigation>(page, "pageNavigation");
            pageNavigation.pages = pages.Select(p => (RectTransform) p.transform).ToArray();
            tabContainer = Add<TabContainer>(page, "tabContainer");
            var container = tabContainer;
            tabContainer.buttons = pages.Select(p => Add<TabButton>(container, p.name)).ToArray();
            tabContainer.defaultSelection = tabContainer.buttons[0];
        }

        static T Tutorial<T>(TutorialManager manager, string id) where T : Tutorial
        {
            var tutorial = Add<T>(manager, id);
            tutorial.id = id;
            tutorial.gameObject.SetActive(false);
            if (tutorial is StandardTutorial standard) standard.dim = new TutorialDim { enabled = true, alpha = 0.6f };
            return tutorial;
        }

        // A widget field (counter, tab bar, user card…) that deserialisation pointed at another screen's widget gets its own.
        static void Localize(GameObject root)
        {
            for (var changed = true; changed;)
            {
                changed = false;
                foreach (var owner in root.GetComponentsInChildren<MonoBehaviour>(true))
                foreach (var field in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var type = field.FieldType;
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || !typeof(MonoBehaviour).IsAssignableFrom(type)
                        || typeof(Page).IsAssignableFrom(type) || type.IsAbstract || type.Assembly != typeof(Page).Assembly
                        || !(field.GetValue(owner) is Component widget) || widget.transform.IsChildOf(owner.transform)
                        || owner.transform.IsChildOf(widget.transform) || widget.transform.root != owner.transform.root)
                        continue;
                    var child = Child(owner.gameObject, field.Name);
                    field.SetValue(owner, child.AddComponent(type));
                    EngineHost.Deserialize(child);
                    changed = true;
                }
            }
        }
    }
}
