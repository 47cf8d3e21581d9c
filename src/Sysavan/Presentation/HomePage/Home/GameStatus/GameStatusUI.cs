/*
 * Runs the game status page of the home screen. Assigning a Game fills the type and difficulty
 * labels, then refreshes the avatars, the round list and the chat counter, and opens the reward
 * panel for a finished game. The category, get-ready and question panels are opened through this
 * page, and Hide and Show switch its canvas alpha and its header help-button subscription around
 * them. Network calls for chat, game reload and profile stats go through the ServiceRunner: a
 * callback stores the response, and onFinish reads it. Services arrive by Zenject injection, so
 * the methods that use them need InjectServices to have run first.
 */
using Sysavan.Core;
using Sysavan.Core.Attributes;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Views;
using Sysavan.Domain.Enums;
using Sysavan.Domain.Games;
using Sysavan.Domain.Games.Questions;
using Sysavan.Presentation;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.Avatars;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.HomePage.Home.GameReward;
using Sysavan.Presentation.HomePage.Home.GetReady;
using Sysavan.Presentation.HomePage.Home.Questions;
using Sysavan.Presentation.HomePage.Home.SelectGameCategory;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Games;
using Sysavan.Services.Models.Users;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.GameStatus
{
    /// <summary>
    /// A Page subclass whose OnOpen and OnClose overrides control its GameObject's active state and
    /// set up the page on the first open.
    /// </summary>
    public class GameStatusUI : Page
    {
        public Button chatButton;
        public Counter chatNewMessagesCounter;
        public GameChatUI chatUI;

        public GameStatusAvatarView competitorUserInfoView;

        public GameStatusAvatarView currentUserInfoView;
        public TextMeshProUGUI gameDifficultyText;
        public TextMeshProUGUI gameTypeText;
        public GetReadyUI getReadyUI;
        public QuestionUI questionUI;
        public GameRewardUI rewardUI;
        public RoundListUI roundListUI;
        public SelectGameCategoryUI selectGameCategoryUI;
        IAccountService _accountService;
        CanvasGroup _canvasGroup;

        DiContainer _diContainer;
        /// <summary>
        /// Backing field for game; ShowQuestionUI reads it directly instead of going through the
        /// property.
        /// </summary>
        Game _game;
        IGameHelperService _gameHelperService;
        IGameService _gameService;
        ServiceRunner _serviceRunner;
        IStartupService _startupService;
        IUsersService _userService;

        /// <summary>
        /// Setting game has side effects: it rewrites both labels and calls Refresh, so a null
        /// value throws at the label update before Refresh runs.
        /// </summary>
        public Game game
        {
            get => _game;
            set
            {
                _game = value;
                gameTypeText.text = _game.type.GetDisplayName();
                gameDifficultyText.text = _game.difficulty.GetDisplayName();
                Refresh();
            }
        }

        public HomePageUI homePageUI => HomePageUI.current;

        /// <summary>
        /// Fetched once and cached; Unity's overloaded truthiness check also fetches it again if
        /// the cached component was destroyed.
        /// </summary>
        CanvasGroup canvasGroup
        {
            get
            {
                if (_canvasGroup) return _canvasGroup;
                return _canvasGroup = GetComponent<CanvasGroup>();
            }
        }

        /// <summary>
        /// Raised after the caller's onHide callback each time the question panel closes, carrying
        /// the view mode it was shown in.
        /// </summary>
        public event Action<QuestionViewMode> onQuestionUIClosed;
        /// <summary>
        /// Raised at the end of every Refresh, after the avatars, rounds and chat counter are
        /// updated.
        /// </summary>
        public event Action onRefresh;

        public void GetChat()
        {
            // The request callback only stores the response, and onFinish inspects it later, so
            // the variable is filled before it is read.
            ServiceResponse<GameChatServiceOutput> serviceResponse = null;

            _serviceRunner.Run(_gameService.GetChat(game.id, response => { serviceResponse = response; })).onFinish =
                () =>
                {
                    // A response already handled elsewhere is dropped; every path returns true,
                    // whether the response was handled, succeeded or failed.
                    if (serviceResponse.isHandled) return true;

                    if (serviceResponse.isSucceeded)
                    {
                        // The type label is hidden while the chat is open, and Start shows it
                        // again on chatUI.onClose. The unread count is zeroed on both the game and
                        // the counter before the chat opens with the fetched messages.
                        gameTypeText.gameObject.SetActive(false);
                        game.SetNewChatMessageCount(0);
                        chatNewMessagesCounter.intValue = 0;
                        chatUI.Open(this, serviceResponse.output);
                        return true;
                    }

                    // Failures are reported once with no retry option, unlike in GetUserProfile.
                    _serviceRunner.Prompt(serviceResponse, RetryMode.NoRetry);
                    return true;
                };
        }

        /// <summary>
        /// Hides by alpha only, so the GameObject stays active; it also unsubscribes from the
        /// header help button, which pairs with the subscription in Show.
        /// </summary>
        public void Hide()
        {
            canvasGroup.alpha = 0;
            HomePageUI.current.header.onHelpButtonClick -= OnHelpButtonClick;
        }

        [Inject]
        public void InjectServices(
            ServiceRunner serviceRunner,
            DiContainer diContainer,
            IAccountService accountService,
            IGameService gameService,
            IGameHelperService gameHelperService,
            IStartupService startupService,
            IUsersService userService)
        {
            _serviceRunner = serviceRunner;
            _diContainer = diContainer;
            _accountService = accountService;
            _gameService = gameService;
            _gameHelperService = gameHelperService;
            _userService = userService;
            _startupService = startupService;
        }

        public void OnTimeIsUp()
        {
            ServiceResponse<Game> serviceResponse = null;
            _serviceRunner.Run(
                _gameHelperService.GetGame(game.id, response => { serviceResponse = response; })).onFinish = () =>
            {
                if (serviceResponse.isHandled) return true;


                return true;
            };
            // The message box opens as soon as the request starts, without waiting for it to
            // finish.
            DialogBoxManager.Get<MessageBox>().Open("خطا", "زمانت تموم شد");
        }

        /// <summary>
        /// Runs on every game assignment. The reward panel opens on its own, in non-progressive
        /// mode, for a game that is no longer Running and whose reward has not been shown.
        /// Initialize sets showedReward when the panel shows, which keeps later refreshes from
        /// reopening it.
        /// </summary>
        public void Refresh()
        {
            UpdateAvatars();
            roundListUI.SetGame(game);
            if (game.state != GameState.Running && !game.showedReward)
                ShowRewardUI(false);


            chatNewMessagesCounter.intValue = game.newChatMessageCount;

            onRefresh?.Invoke();
        }

        public void SetHeaderVisibility(bool value)
        {
            homePageUI.SetHeaderVisibility(value);
        }

        public void Show()
        {
            canvasGroup.alpha = 1;
            HomePageUI.current.header.onHelpButtonClick += OnHelpButtonClick;
        }

        /// <summary>
        /// Hides this page before the get-ready panel appears; onHide is passed straight through to
        /// that panel.
        /// </summary>
        public void ShowGetReadyUI(Category category, bool[] previousResults, Action<bool> onHide)
        {
            Hide();
            getReadyUI.Show(this, category, previousResults, onHide);
        }

        /// <summary>
        /// The close callback first calls the caller's onHide with the view mode and the
        /// forcibly-closed flag, then raises onQuestionUIClosed.
        /// </summary>
        public void ShowQuestionUI(Question question, Answer answerDTO, Category category, QuestionViewMode viewMode,
            Action onSaveAnswer, Action<QuestionViewMode, bool> onHide)
        {
            questionUI.Open(this, onSaveAnswer, forciblyClosed =>
            {
                onHide?.Invoke(viewMode, forciblyClosed);

                onQuestionUIClosed?.Invoke(viewMode);
            }, _game.difficulty, question, answerDTO, category, viewMode);
        }

        /// <summary>
        /// Instant games have no reward panel, so this returns without opening anything for them.
        /// </summary>
        public void ShowRewardUI(bool progressiveMode)
        {
            if (game.type == GameType.Instant)
                return;

            rewardUI.Open(this, game, progressiveMode);
        }

        /// <summary>
        /// The selection handler is set after Open and replaced on every call, so only the latest
        /// onDone gets the category. The handler closes the selector and shows this page before
        /// invoking onDone, which must not be null.
        /// </summary>
        public void ShowSelectGameCategoryUI(GameRound round, Action<Category> onDone)
        {
            Hide();
            selectGameCategoryUI.Open(this, game, round);
            selectGameCategoryUI.onCategorySelected = category =>
            {
                selectGameCategoryUI.Close();
                Show();
                onDone.Invoke(category);
            };
        }

        /// <summary>
        /// The current user is found by the account's userId. With no competitor, the chat button
        /// is hidden and a placeholder avatar is shown. Otherwise the competitor's points are read
        /// from the Value of GetCompetitorPoints.
        /// </summary>
        public void UpdateAvatars()
        {
            var currentUser = game.GetCurrentUser(_accountService.userId);
            currentUserInfoView.Set(
                currentUser.id,
                currentUser.displayName,
                currentUser.avatarPartIds,
                currentUser.level,
                currentUser.points);

            var competitor = game.GetCompetitor(_accountService.userId);

            chatButton.gameObject.SetActive(competitor != null);

            if (competitor == null)
            {
                competitorUserInfoView.SetAsUnspecifiedCompetitor();
                return;
            }

            competitorUserInfoView.Set(
                competitor.id,
                competitor.displayName,
                competitor.avatarPartIds,
                competitor.level,
                game.GetCompetitorPoints(_accountService.userId).Value);
        }

        /// <summary>
        /// Loads the profile dialog by name and injects its GameObject through the container, so
        /// the dialog's own dependencies are filled before it is used.
        /// </summary>
        ProfileDialogBox CreateProfileDialogBox()
        {
            var profileDialogBox = DialogBoxManager.Get<ProfileDialogBox>("ProfileDialogBox");
            _diContainer.InjectGameObject(profileDialogBox.gameObject);
            return profileDialogBox;
        }

        /// <summary>
        /// On failure the prompt offers a retry, which sends the same request again with the same
        /// callback, so onDone runs only after a success.
        /// </summary>
        void GetUserProfile(long userId, Action<UserStatsServiceOutput> onDone)
        {
            ServiceResponse<UserStatsServiceOutput> serviceResponse = null;
            _serviceRunner.Run(_userService.GetUserStats(userId, response => { serviceResponse = response; })).onFinish =
                () =>
                {
                    if (serviceResponse.isHandled) return true;

                    if (serviceResponse.isSucceeded)
                    {
                        onDone.Invoke(serviceResponse.output);
                        return true;
                    }

                    _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel).onRetry =
                        () => { GetUserProfile(userId, onDone); };
                    return true;
                };
        }


        /// <summary>
        /// Called from OnOpen on the first open only. It links the round list back to this page and
        /// makes each showing of the reward panel mark the game as rewarded and save it.
        /// </summary>
        void Initialize()
        {
            roundListUI.gameStatusUI = this;
            rewardUI.onShow = () =>
            {
                game.showedReward = true;
                _gameHelperService.Save(game);
            };
        }

        /// <summary>
        /// When chat is blocked, a message box is shown and no request is made.
        /// </summary>
        void OnChatButtonClicked()
        {
            AudioPlayer.instance.Play("AudioClick");
            if (_accountService.data.chatBlocked)
            {

                DialogBoxManager.Get<MessageBox>().Open("خطا", "گفتگوی شما بخاطر رفتار نامناسب مسدود شده");
                return;
            }

            GetChat();
        }

        /// <summary>
        /// Builds the coin rules text from the startup game settings; the time-out penalty is
        /// multiplied by -1 for display.
        /// </summary>
        void OnHelpButtonClick()
        {
            AudioPlayer.instance.Play("AudioClick");
            HomePageUI.current.header.OpenHelpBalloonBox("قوانین سکه بازی امتیازی",
                $"به ازای هر جواب درست: \nبرد: {_startupService.gameData.settings.winEachTrueAnswerCoinsReward} \nمساوی: {_startupService.gameData.settings.drawEachTrueAnswerCoinsReward} \nباخت: {_startupService.gameData.settings.loseEachTrueAnswerCoinsReward} \nاتمام وقت: {_startupService.gameData.settings.reducingCoinsOnTimeFinished * -1} \nاگه نوبتت رو تا 12 ساعت بازی نکنی زمانت تمام میشه");
        }

        /// <summary>
        /// Handlers are attached here, once for the component's lifetime.
        /// </summary>
        void Start()
        {
            // Clicking the competitor avatar does nothing while there is no competitor; otherwise
            // it fetches the competitor's stats and opens a new profile dialog with them.
            competitorUserInfoView.onAvatarViewClick += () =>
            {
                var competitor = game.GetCompetitor(_accountService.userId);

                if (competitor == null) return;

                GetUserProfile(competitor.id, userProfile => { CreateProfileDialogBox().Open(userProfile); });
                AudioPlayer.instance.Play("AudioClick");
            };

            chatButton.onClick.AddListener(OnChatButtonClicked);

            // Shows the type label again, after GetChat hid it.
            chatUI.onClose += () => { gameTypeText.gameObject.SetActive(true); };
        }

        /// <summary>
        /// Pressing F5 opens the reward panel in progressive mode without the state and
        /// showedReward checks that Refresh makes.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.F5))
                ShowRewardUI(true);
        }

        /// <summary>
        /// Both paths call Show; the first open also activates the GameObject and runs Initialize.
        /// </summary>
        public override void OnOpen(bool initial)
        {
            if (initial)
            {
                Show();
                gameObject.SetActive(true);
                Initialize();
            }
            else
            {
                Show();
            }
        }

        protected override void CloseQuery()
        {
            base.CloseQuery();
        }

        /// <summary>
        /// Deactivates the GameObject before the base close logic runs.
        /// </summary>
        protected override void OnClose()
        {
            gameObject.SetActive(false);
            base.OnClose();
        }
    }
}
