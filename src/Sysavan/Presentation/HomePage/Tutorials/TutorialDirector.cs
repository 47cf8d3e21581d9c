/*
 * Drives the home-page tutorial as a chain of tutorials run through TutorialManager. Each step is
 * chosen from the id of the last started tutorial, whenever a page opens or closes, a game-status
 * event fires or a tutorial completes. Awake registers the singleton and the page-event handlers,
 * and Start subscribes to tutorial completion. Nothing advances until Play sets a segment, because
 * every handler returns early while no segment is playing. Segment one begins at the new-game
 * tutorial. Segment two resumes at the navigate-to-shop step, and the chain ends after the FAQ
 * tutorial. Each completed step also sends a GameAnalytics design event with value 1.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using Zenject;

using Sysavan.Core;
using Sysavan.Core.Tutorials;

using Sysavan.Presentation.HomePage.Home.GameStatus;
using Sysavan.Presentation.HomePage.Home.SelectGameType;

using Sysavan.Presentation.HomePage.Shops;



using Sysavan.Presentation.HomePage.Home.GameMenu;
using Sysavan.Presentation.HomePage.Home.SelectGameCategory;
using Sysavan.Services;
using Sysavan.Presentation.HomePage.Home.AvatarShop;
using Sysavan.Presentation.HomePage.Home.Questions;
using Sysavan.Presentation.HomePage.Home.ChangeDisplayName;
using Sysavan.Presentation.HomePage.Home.GameStatus.RoundListViews.TurnStates;

using GameAnalyticsSDK;

namespace Sysavan.Presentation.HomePage.Tutorials
{
    public class TutorialDirector : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so only the most recently awoken director is
        /// reachable.
        /// </summary>
        public static TutorialDirector instance { get; private set; }

        /// <summary>Is the tutorial playing?</summary>
        public bool isPlaying { get => tutorialSegment != TutorialSegment.None; }
        /// <summary>
        /// When true, Play returns at once inside the editor, so no tutorial runs there.
        /// </summary>
        [SerializeField] private bool _isDisabledInEditor = true;
        public TutorialSegment tutorialSegment { get; private set; }

        private const string GameMenuUI_Avatar_Tutorial = "GameMenuUI_Avatar_Tutorial";
        private const string GameMenuUI_FAQ_Tutorial = "GameMenuUI_FAQ_Tutorial";
        private const string GameMenuUI_General_Tutorial = "GameMenuUI_General_Tutorial";
        private const string GameMenuUI_NavigateToShop_Tutorial = "GameMenuUI_NavigateToShop_Tutorial";
        private const string GameMenuUI_NewGame_Tutorial = "GameMenuUI_NewGame_Tutorial";
        private const string GameMenuUI_SecondNewGame_Tutorial = "GameMenuUI_SecondNewGame_Tutorial";

        private const string GameStatusUI_BackToGameMenuUI_Tutorial = "GameStatusUI_BackToGameMenuUI_Tutorial";
        private const string GameStatusUI_Play_Tutorial = "GameStatusUI_Play_Tutorial";
        private const string GameStatusUI_ViewAnswers_Tutorial = "GameStatusUI_ViewAnswers_Tutorial";
        private const string SelectGameCategoryUI_Tutorials = "SelectGameCategoryUI_Tutorials";
        private const string SelectGameTypeUI_RankedMatch_Tutorial = "SelectGameTypeUI_RankedMatch_Tutorial";
        private const string SelectGameTypeUI_SecondRankedMatch_Tutorial = "SelectGameTypeUI_SecondRankedMatch_Tutorial";
        private const string ShopUI_NavigateToGameMenuUI_Tutorial = "ShopUI_NavigateToGameMenuUI_Tutorial";
        private const string ShopUI_Purchase_Tutorial = "ShopUI_Purchase_Tutorial";

        /// <summary>
        /// Holds the tutorial last fetched or started. Its id decides the next step in every
        /// Process method and event handler; null means the chain has not started yet.
        /// </summary>
        private Tutorial _latestTutorial;
        private ShopUI _shopUI;
        private ITutorialService _tutorialService;

        [Inject]
        public void InjectServices(ITutorialService tutorialService)
        {
            _tutorialService = tutorialService;
        }

        /// <summary>Plays the tutorial.</summary>
        public void Play()
        {
            // In this case Play changes nothing, not even the segment.
            if (Application.isEditor && _isDisabledInEditor)
                return;

            // With both flags set, any running tutorial is marked finished and friendly-game
            // prompts are released again.
            if (_tutorialService.isFirstGamePlayed && _tutorialService.isTutorialCompleted)
            {
                HomePageUI.current.homeUI.gameMenuUI.isPostponingPromptFriendlyGameRequests = false;
                tutorialSegment = TutorialSegment.None;

                return;
            }

            // If the tutorial is already completed but the first game is not played, this line is
            // skipped and the segment keeps whatever value it already had.
            if (!_tutorialService.isTutorialCompleted)
                tutorialSegment = _tutorialService.isFirstGamePlayed ? TutorialSegment.SegmentTwo : TutorialSegment.SegmentOne;

            // Prompts for friendly game requests stay held back until OnDirectorCompleted, or a
            // later Play call with both flags set, releases them.
            HomePageUI.current.homeUI.gameMenuUI.isPostponingPromptFriendlyGameRequests = true;

            // Segment two fetches the avatar tutorial without running it. The game-menu step then
            // sees its id and runs navigate-to-shop next. In segment one, null makes the game-menu
            // step run the new-game tutorial.
            _latestTutorial = tutorialSegment == TutorialSegment.SegmentTwo ? TutorialManager.instance.Get(GameMenuUI_Avatar_Tutorial) : null;

            // Handles the game menu as if it had just opened, so the first step starts without
            // waiting for a page event.
            OnEachPageOpened(HomePageUI.current.homeUI.gameMenuUI);
        }

        void Awake()
        {
            instance = this;

            // Every page open and close in the app reaches this director; the handlers filter by
            // page type.
            Page.onEachPageOpened += OnEachPageOpened;
            Page.onEachPageClosed += OnEachPageClosed;
        }

        void GameStatusUI_OnAnswersSubmitted(RoundListUI roundListUI)
        {
            if (!isPlaying)
                return;

            // Answers submitted at any other step are ignored; only the step after the category
            // tutorial leads to view-answers.
            if (_latestTutorial.id != SelectGameCategoryUI_Tutorials)
                return;

            var game = roundListUI.game;
            var sortedRounds = game.GetSortedRounds();
            var currentRound = sortedRounds[0];
            var answerResultIndicators = roundListUI.roundListView.GetAnswerResultIndicatorsForCurrentPlayer();

            if (answerResultIndicators == null)
            {
                Debug.Log("answerIndicators is null");
                return;
            }

            var gameStatusUIViewAnswersTutorial = TutorialManager.instance.Get<SimpleTutorial>(GameStatusUI_ViewAnswers_Tutorial);

            // The view-answers tutorial is built from the current player's answer indicators. The
            // pointer goes to the second indicator, so the list needs at least two entries.
            gameStatusUIViewAnswersTutorial.transparentTargets = answerResultIndicators.Select(a => a.iconImage.gameObject).ToArray();
            gameStatusUIViewAnswersTutorial.targetButtons = answerResultIndicators.Select(a => a.button).ToArray();
            gameStatusUIViewAnswersTutorial.pointerTarget = answerResultIndicators[1].GetComponent<RectTransform>();
            _latestTutorial = TutorialManager.instance.Run(gameStatusUIViewAnswersTutorial);
        }

        void GameStatusUI_OnQuestionUIClosed(QuestionViewMode viewMode)
        {
            if (!isPlaying)
                return;

            // Closing the question view only advances the chain while view-answers is the latest
            // tutorial, and only in View mode, checked next.
            if (_latestTutorial.id != GameStatusUI_ViewAnswers_Tutorial)
                return;

            if (viewMode != QuestionViewMode.View)
                return;

            _latestTutorial = TutorialManager.instance.Run(GameStatusUI_BackToGameMenuUI_Tutorial);
        }

        void GameStatusUI_OnRefresh()
        {
            if (!isPlaying)
                return;

            if (_latestTutorial.id != GameStatusUI_ViewAnswers_Tutorial)
                return;

            // A refresh while the view-answers tutorial is still Building swaps in the freshly
            // created indicators; once it has moved past Building, refreshes leave it alone.
            if (_latestTutorial.status != TutorialStatus.Building)
                return;

            var roundListUI = HomePageUI.current.homeUI.gameMenuUI.gameStatusUI.roundListUI;
            var game = roundListUI.game;
            var sortedRounds = game.GetSortedRounds();
            var currentRound = sortedRounds[0];
            var answerResultIndicators = roundListUI.roundListView.GetAnswerResultIndicatorsForCurrentPlayer();

            if (answerResultIndicators == null)
            {
                Debug.Log("answerIndicators is null");
                return;
            }

            var gameStatusUIViewAnswersTutorial = _latestTutorial as SimpleTutorial;

            // The Change methods are used because the tutorial is already running, unlike the
            // plain field assignments made before Run in GameStatusUI_OnAnswersSubmitted.
            gameStatusUIViewAnswersTutorial.ChangeTransparentTargets(answerResultIndicators.Select(a => a.iconImage.gameObject).ToArray());
            gameStatusUIViewAnswersTutorial.ChangeTargetButtons(answerResultIndicators.Select(a => a.button).ToArray());
            gameStatusUIViewAnswersTutorial.ChangePointerTarget(answerResultIndicators[1].GetComponent<RectTransform>());
        }

        void OnDestroy()
        {
            instance = null;

            Page.onEachPageOpened -= OnEachPageOpened;
            Page.onEachPageClosed -= OnEachPageClosed;
        }

        void OnDirectorCompleted()
        {
            // Clearing the segment makes isPlaying false, so every later handler returns early.
            tutorialSegment = TutorialSegment.None;

            HomePageUI.current.homeUI.gameMenuUI.isPostponingPromptFriendlyGameRequests = false;
        }

        void OnEachPageClosed(Page page)
        {
            if (!isPlaying)
                return;

            var type = page.GetType();

            // Closing one of these pages is handled like reopening the game menu, which lets the
            // chain continue from it.
            if (type == typeof(SelectGameTypeUI) || type == typeof(ChangeDisplayNameUI) || type == typeof(AvatarShopUI))
                ProcessTutorialsForGameMenuUI();
        }

        void OnEachPageOpened(Page page)
        {
            if (!isPlaying)
                return;

            var type = page.GetType();

            print(type);

            // Only these five page types take part. Shop pages are set up through
            // ShopUI_OnGroupViewsCreated rather than here.
            if (type == typeof(GameMenuUI))
                ProcessTutorialsForGameMenuUI();
            else if (type == typeof(SelectGameTypeUI))
                ProcessTutorialsForSelectGameTypeUI();
            else if (type == typeof(GameStatusUI))
                ProcessTutorialsForGameStatusUI(page as GameStatusUI);
            else if (type == typeof(SelectGameCategoryUI))
                ProcessTutorialsForSelectGameCategoryUI();
            else if (type == typeof(ShopUI))
                ProcessTutorialForShopUI(page as ShopUI);
        }

        void OnTutorialCompleted(Tutorial tutorial)
        {
            if (!isPlaying)
                return;

            // Every case logs a design event. Three cases also advance the chain, because the next
            // step there does not depend on a page opening: back-to-menu closes the game-type
            // page, purchase runs navigate-back, and navigate-back runs FAQ. Unknown ids do
            // nothing.
            switch (tutorial.id)
            {
                case GameMenuUI_NewGame_Tutorial:

                    GameAnalytics.NewDesignEvent("Tutorial:GameMenuUI_NewGame", 1f);
                    break;

                case SelectGameTypeUI_RankedMatch_Tutorial:

                    GameAnalytics.NewDesignEvent("Tutorial:SelectGameTypeUI_RankedMatch", 1f);
                    break;

                case GameStatusUI_Play_Tutorial:

                    GameAnalytics.NewDesignEvent("Tutorial:GameStatusUI_Play", 1f);
                    break;

                case SelectGameCategoryUI_Tutorials:

                    GameAnalytics.NewDesignEvent("Tutorial:SelectGameCategoryUI", 1f);
                    break;

                case GameStatusUI_ViewAnswers_Tutorial:

                    GameAnalytics.NewDesignEvent("Tutorial:GameStatusUI_ViewAnswers", 1f);
                    break;

                case GameStatusUI_BackToGameMenuUI_Tutorial:

                    GameAnalytics.NewDesignEvent("Tutorial:GameStatusUI_BackToGameMenuUI", 1f);

                    // Closing the game-type page fires OnEachPageClosed, which runs the game-menu
                    // step and so the second new-game tutorial.
                    HomePageUI.current.homeUI.gameMenuUI.selectGameTypeUI.Close();
                    break;

                case GameMenuUI_SecondNewGame_Tutorial:

                    GameAnalytics.NewDesignEvent("Tutorial:GameMenuUI_SecondNewGame", 1f);
                    break;

                case SelectGameTypeUI_SecondRankedMatch_Tutorial:

                    GameAnalytics.NewDesignEvent("Tutorial:SelectGameTypeUI_SecondRankedMatch_RankedMatchButton", 1f);
                    break;

                case GameMenuUI_General_Tutorial:

                    GameAnalytics.NewDesignEvent("Tutorial:GameMenuUI_General_ChangeDisplayName", 1f);
                    break;

                case GameMenuUI_Avatar_Tutorial:

                    GameAnalytics.NewDesignEvent("Tutorial:GameMenuUI_Avatar", 1f);
                    break;

                case GameMenuUI_NavigateToShop_Tutorial:

                    GameAnalytics.NewDesignEvent("Tutorial:GameMenuUI_NavigateToShop", 1f);
                    break;

                case ShopUI_Purchase_Tutorial:

                    GameAnalytics.NewDesignEvent("Tutorial:ShopUI_Purchase", 1f);

                    _latestTutorial = TutorialManager.instance.Run(ShopUI_NavigateToGameMenuUI_Tutorial);
                    break;

                case ShopUI_NavigateToGameMenuUI_Tutorial:

                    GameAnalytics.NewDesignEvent("Tutorial:ShopUI_NavigateToGameMenuUI", 1f);

                    _latestTutorial = TutorialManager.instance.Run(GameMenuUI_FAQ_Tutorial);
                    break;

                case GameMenuUI_FAQ_Tutorial:
                    GameAnalytics.NewDesignEvent("Tutorial:GameMenuUI_FAQ", 1f);

                    // The FAQ tutorial is the last step of the chain.
                    OnDirectorCompleted();

                    break;
                default:
                    break;
            };
        }

        void ProcessTutorialForShopUI(ShopUI shopUI)
        {
            if (!isPlaying)
                return;

            // The handler is attached only while no shop is stored, so it is not subscribed again
            // when the shop reopens.
            if (!_shopUI)
                shopUI.onGroupViewsCreated += ShopUI_OnGroupViewsCreated;

            _shopUI = shopUI;
        }

        void ProcessTutorialsForGameMenuUI()
        {
            if (!isPlaying)
                return;

            // Null happens only in segment one, set by Play, so the first step is the new-game
            // tutorial.
            if (_latestTutorial == null)
            {
                _latestTutorial = TutorialManager.instance.Run(GameMenuUI_NewGame_Tutorial);

                return;
            }

            switch (_latestTutorial.id)
            {
                // After the first game round, the chain returns here for a second pass through the
                // game menu and game-type page.
                case GameStatusUI_BackToGameMenuUI_Tutorial:
                    _latestTutorial = TutorialManager.instance.Run(GameMenuUI_SecondNewGame_Tutorial);

                    break;
                case SelectGameTypeUI_SecondRankedMatch_Tutorial:
                    // Fetched before running so that an analytics handler can be attached to the
                    // coins textbox. Run's result then replaces the fetched reference.
                    _latestTutorial = TutorialManager.instance.Get(GameMenuUI_General_Tutorial);

                    (_latestTutorial as GeneralGameMenuUITutorial).coinsHeaderTextbox.onClose += () =>
                        GameAnalytics.NewDesignEvent("Tutorial:GameMenuUI_General_CoinsTextbox", 1f);

                    _latestTutorial = TutorialManager.instance.Run(_latestTutorial);

                    break;
                case GameMenuUI_General_Tutorial:
                    // The general and avatar steps follow each other through repeated game-menu
                    // processing, each triggered when a page such as the display-name or avatar
                    // shop closes.
                    _latestTutorial = TutorialManager.instance.Run(GameMenuUI_Avatar_Tutorial);

                    break;
                case GameMenuUI_Avatar_Tutorial:
                    _latestTutorial = TutorialManager.instance.Run(GameMenuUI_NavigateToShop_Tutorial);

                    break;
                default:
                    break;
            }
        }

        void ProcessTutorialsForGameStatusUI(GameStatusUI gameStatusUI)
        {
            if (!isPlaying)
                return;

            // The tutorial runs only right after ranked match, but the handlers below are attached
            // on every opening.
            if (_latestTutorial.id == SelectGameTypeUI_RankedMatch_Tutorial)
                _latestTutorial = TutorialManager.instance.Run(GameStatusUI_Play_Tutorial);

            // Removing before adding keeps exactly one subscription even when the page opens many
            // times.
            gameStatusUI.roundListUI.onAnswersSubmitted -= GameStatusUI_OnAnswersSubmitted;
            gameStatusUI.roundListUI.onAnswersSubmitted += GameStatusUI_OnAnswersSubmitted;

            gameStatusUI.onQuestionUIClosed -= GameStatusUI_OnQuestionUIClosed;
            gameStatusUI.onQuestionUIClosed += GameStatusUI_OnQuestionUIClosed;

            gameStatusUI.onRefresh -= GameStatusUI_OnRefresh;
            gameStatusUI.onRefresh += GameStatusUI_OnRefresh;
        }

        void ProcessTutorialsForSelectGameCategoryUI()
        {
            if (!isPlaying)
                return;

            // The category tutorial follows only the play tutorial; any other opening of this page
            // is ignored.
            if (_latestTutorial.id == GameStatusUI_Play_Tutorial)
                _latestTutorial = TutorialManager.instance.Run(SelectGameCategoryUI_Tutorials);
        }

        void ProcessTutorialsForSelectGameTypeUI()
        {
            if (!isPlaying)
                return;

            switch (_latestTutorial.id)
            {
                case GameMenuUI_NewGame_Tutorial:
                    _latestTutorial = TutorialManager.instance.Run(SelectGameTypeUI_RankedMatch_Tutorial);

                    break;
                case GameMenuUI_SecondNewGame_Tutorial:
                    // Fetched first so that an analytics handler can be attached to the energies
                    // textbox before the tutorial runs, in the same way as the general game-menu
                    // tutorial.
                    _latestTutorial = TutorialManager.instance.Get(SelectGameTypeUI_SecondRankedMatch_Tutorial);

                    (_latestTutorial as SecondRankedMatchTutorial).energiesHeaderTextbox.onClose += () =>
                        GameAnalytics.NewDesignEvent("Tutorial:SelectGameTypeUI_SecondRankedMatch_EenergyTextbox", 1f);

                    _latestTutorial = TutorialManager.instance.Run(_latestTutorial);

                    break;
                default:
                    break;
            }
        }

        void ShopUI_OnGroupViewsCreated()
        {
            if (!isPlaying)
                return;

            switch (_latestTutorial.id)
            {
                case GameMenuUI_NavigateToShop_Tutorial:
                    var tutorial = TutorialManager.instance.Get<SimpleTutorial>(ShopUI_Purchase_Tutorial);
                    // The purchase step waits for the shop's product views, because its targets
                    // come from the free product view.
                    var purchaseView = _shopUI.GetTutorialFreeProductView();

                    tutorial.transparentTargets = new GameObject[] { purchaseView.gameObject };
                    tutorial.targetButtons = new Button[] { purchaseView };
                    // The free product view is the highlighted object, the clickable button, and
                    // the anchor for both the pointer and the textbox.
                    tutorial.pointerTarget = tutorial.textboxTarget = purchaseView.GetComponent<RectTransform>();
                    _latestTutorial = TutorialManager.instance.Run(tutorial);

                    break;
                default:
                    break;
            }
        }

        void Start()
        {
            // This subscription is made in Start rather than Awake and is never removed.
            TutorialManager.instance.onTutorialCompleted += OnTutorialCompleted;
        }
    }
}
