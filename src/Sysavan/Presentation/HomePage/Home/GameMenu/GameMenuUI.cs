/*
 * Main menu page. It shows the account summary and three game lists (current user's turn,
 * competitor's turn, finished), opens sub-pages and dialogs from its buttons, and routes incoming
 * chat messages. RebindUI is the refresh path, used on open, on a new chat message and when the
 * friendly-request handler hands back a game. FriendlyGameRequestHandler shows friendly game
 * requests, and isPostponingPromptFriendlyGameRequests can hold those prompts back; clearing the
 * flag prompts at once.
 */
using System;
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Views;
using Sysavan.Domain.Games;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.Avatars;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.HomePage.Home.AvatarShop;
using Sysavan.Presentation.HomePage.Home.ChangeDisplayName;
using Sysavan.Presentation.HomePage.Home.Friends;
using Sysavan.Presentation.HomePage.Home.GameMenu.GameListViews;
using Sysavan.Presentation.HomePage.Home.GameStatus;
using Sysavan.Presentation.HomePage.Home.SelectGameType;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.News;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.GameMenu
{
    public class GameMenuUI : Page
    {
        public AvatarShopUI avatarShopUI;
        public ChangeDisplayNameUI changeDisplayNameUI;
        public CompetitorUserTurnGameListView competitorUserTurnGameListView;
        public CurrentUserTurnGameListView currentUserTurnGameListView;
        public FinishedGameListView finishedGameListView;
        public Button friendsButton;
        public FriendsUI friendsUI;
        public GameStatusUI gameStatusUI;
        public Button leagueButton;
        public LeagueUI leagueUI;
        public Button newGameButton;
        public Button newsButton;
        public Counter newsCounter;
        public Button rankingButton;
        public SelectGameTypeUI selectGameTypeUI;
        public UserInfoView userInfoView;

        IAccountService _accountService;
        DiContainer _diContainer;
        FriendlyGameRequestHandler _friendlyGameRequestHandler;
        IGameHelperService _gameHelperService;
        /// <summary>
        /// Backing field; while it is true, PromptFriendlyGameRequests does nothing.
        /// </summary>
        bool _isPostponingPromptFriendlyGameRequests;
        ILevelsService _levelsService;
        INewsService _newsService;
        ServiceRunner _serviceRunner;

        public bool isPostponingPromptFriendlyGameRequests
        {
            get => _isPostponingPromptFriendlyGameRequests;
            // Setting true only suppresses prompts. Setting false also prompts right away, so
            // prompting resumes as soon as the hold is lifted.
            set
            {
                _isPostponingPromptFriendlyGameRequests = value;

                if (!value)
                    PromptFriendlyGameRequests();
            }
        }

        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IAccountService accountService,
            IGameHelperService gameHelperService, ILevelsService levelsService, INewsService newsService,
            DiContainer diContainer)
        {
            _serviceRunner = serviceRunner;
            _accountService = accountService;
            _gameHelperService = gameHelperService;
            _levelsService = levelsService;
            _newsService = newsService;
            _diContainer = diContainer;

            // The handler is built here, after the services are stored, and is then injected by
            // the container. When it yields a game, the menu rebinds and opens that game's status
            // page.
            _friendlyGameRequestHandler = new FriendlyGameRequestHandler(this, game =>
            {
                RebindUI();
                OpenGame(game);
            });
            diContainer.Inject(_friendlyGameRequestHandler);
        }

        /// <summary>
        /// A message for the game whose chat is open goes straight to the chat and is not counted.
        /// Otherwise the game is looked up in the cached games. An unknown id is ignored; a known
        /// game gets its unread count raised and saved, and the UI is rebound.
        /// </summary>
        public void OnNewChatMessage(long gameId, string message)
        {
            if (gameStatusUI.isOpen && gameStatusUI.game.id == gameId && gameStatusUI.chatUI.isOpen)
            {
                gameStatusUI.chatUI.OnNewMessage(message);
                return;
            }

            var game = Array.Find(_gameHelperService.games, g => g.id == gameId);

            if (game == null)
                return;

            game.IncrementNewChatMessageCount();
            _gameHelperService.Save(game);
            RebindUI();
        }

        public void PromptFriendlyGameRequests()
        {
            if (isPostponingPromptFriendlyGameRequests)
                return;

            _friendlyGameRequestHandler.PromptRequests(true);
        }

        public void RebindUI()
        {
            var data = _accountService.data;
            // Normalized experience uses float division: 30 experience with a level capacity of
            // 120 gives 0.25, where integer division would give 0.
            userInfoView.Set(_accountService.userId, data.displayName, data.avatarPartIds,
                (float) data.experience / _levelsService.GetExperienceCapacity(data.level), data.level, data.score);
            newsCounter.intValue = data.notSeenNewsCount;

            Rebind(currentUserTurnGameListView);
            Rebind(competitorUserTurnGameListView);
            Rebind(finishedGameListView);

            // An open status page is refreshed only while its round list is not playing, so
            // Refresh is skipped during play.
            if (gameStatusUI.isOpen && !gameStatusUI.roundListUI.isPlaying)
                gameStatusUI.Refresh();
        }

        void OpenGame(Game game)
        {
            gameStatusUI.Open(this);
            gameStatusUI.game = game;
        }

        void OpenNews()
        {
            ServiceResponse<NewsServiceOutput[]> serviceResponse = null;
            _serviceRunner.Run(_newsService.GetNews(response => serviceResponse = response), false,
                AsyncTaskPriority.High).onFinish = () =>
            {
                if (serviceResponse.isHandled) return true;

                if (serviceResponse.isSucceeded)
                {
                    // The dialog's object is injected before Open, so its dependencies are set
                    // when it opens. Closing the dialog resets the news counter to zero.
                    var dialog = DialogBoxManager.Get<NewsDialogBox>("NewsDialogBox");
                    _diContainer.InjectGameObject(dialog.gameObject);
                    dialog.Open(serviceResponse.output).onClose += dialogBox => newsCounter.intValue = 0;
                    return true;
                }

                // Retry reruns the whole news request.
                _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel).onRetry = OpenNews;
                return true;
            };
        }

        void OpenPage(Page page)
        {
            AudioPlayer.instance.Play("AudioClick");
            page.Open(this);
        }

        /// <summary>
        /// Plays no click sound itself; the ranking button's handler plays it.
        /// </summary>
        void OpenRanking()
        {
            var dialog = DialogBoxManager.Get<RankingDialogBox>("RankingDialogBox");
            _diContainer.InjectGameObject(dialog.gameObject);
            dialog.Open();
        }

        void Rebind(GameListView gameListView)
        {
            // A list that has no ListView yet is initialized; later calls only refresh it.
            if (gameListView.listView == null)
                gameListView.Initialize();
            else
                gameListView.Refresh();
        }

        void Start()
        {
            // All three lists open the clicked game in the status page.
            currentUserTurnGameListView.onViewItemClicked = OpenGame;
            competitorUserTurnGameListView.onViewItemClicked = OpenGame;
            finishedGameListView.onViewItemClicked = OpenGame;

            newGameButton.onClick.AddListener(() => OpenPage(selectGameTypeUI));
            friendsButton.onClick.AddListener(() => OpenPage(friendsUI));
            leagueButton.onClick.AddListener(() => OpenPage(leagueUI));
            userInfoView.onAvatarViewClick += () => OpenPage(avatarShopUI);
            userInfoView.onDisplayNameClick += () => OpenPage(changeDisplayNameUI);
            newsButton.onClick.AddListener(() =>
            {
                AudioPlayer.instance.Play("AudioClick");
                OpenNews();
            });
            rankingButton.onClick.AddListener(() =>
            {
                AudioPlayer.instance.Play("AudioClick");
                OpenRanking();
            });
        }

        public override void OnOpen(bool initial)
        {
            gameObject.SetActive(true);
            RebindUI();

            // Only opens after the first one prompt friendly requests; the initial open does not,
            // and the postponement flag still applies.
            if (!initial)
                PromptFriendlyGameRequests();
        }

        protected override void CloseQuery()
        {
            base.CloseQuery();
        }

        protected override void OnClose()
        {
            gameObject.SetActive(false);
            base.OnClose();
        }
    }
}
