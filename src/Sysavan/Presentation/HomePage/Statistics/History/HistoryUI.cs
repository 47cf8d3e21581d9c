/*
 * Loads the player's game history and shows at most 20 entries in a scrolling list, or an
 * empty-state object when nothing comes back. Start builds the ListView, and OnActivate, called by
 * the statistics page, sends the request through ServiceRunner. A successful response fills the
 * list, so Start must have run before that response arrives. On failure a prompt offers retry or
 * quit: retry requests again when the internet was unreachable and restarts the application
 * otherwise. After filling, a coroutine repositions the content.
 */
using Sysavan.Core.Views;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Games;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Statistics.History
{
    public class HistoryUI : MonoBehaviour
    {
        /// <summary>
        /// Zenject calls this method at injection and stores the services.
        /// </summary>
        [Inject]
        public void InjectServices(IGameService gameService, IApplicationService applicationService, DiContainer diContainer, ServiceRunner serviceRunner)
        {
            _gameService = gameService;
            _applicationService = applicationService;
            _diContainer = diContainer;
            _serviceRunner = serviceRunner;
        }

        public RectTransform Content;

        public ScrollRect ScrollRect;

        public GameObject zeroResultFoundGameObject;

        private IApplicationService _applicationService;

        private DiContainer _diContainer;
        private IGameService _gameService;
        private ServiceRunner _serviceRunner;
        [Header("ListView")]
        public HistoryItemView historyItemViewPrefab;
        public Transform historyListViewContainer;
        private ListView<GameHistoryServiceOutput, HistoryItemView> _historyListView;

        public void OnActivate()
        {
            GetGameHistory();
        }

        private void GetGameHistory()
        {
            // The service callback stores its response into this local, and onFinish reads it.
            ServiceResponse<GameHistoryServiceOutput[]> serviceResponse = null;
            _serviceRunner.Run(_gameService.GetGamesHistory(response => serviceResponse = response), false, AsyncTaskPriority.High).onFinish = delegate
            {
                // A response already marked handled ends here and leaves the list untouched.
                if (serviceResponse.isHandled)
                {
                    return true;
                }
                if (serviceResponse.isSucceeded)
                {
                    PopulateHistoryListView(serviceResponse.output);
                    return true;
                }
                MessageBoxResult messageBoxResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                messageBoxResult.onRetry = delegate
                {
                    // Each retry starts a new request with its own captured response.
                    if (serviceResponse.isInternetNotReachable)
                    {
                        GetGameHistory();
                    }
                    else
                    {
                        _applicationService.Restart();
                    }
                };
                messageBoxResult.onQuit = delegate
                {
                    _applicationService.Quit();
                };
                // Every branch returns true.
                return true;
            };
        }

        private void InitializeHistoryList()
        {
            _historyListView = new ListView<GameHistoryServiceOutput, HistoryItemView>((GameHistoryServiceOutput item, HistoryItemView view) => {
                // Instantiating through the container lets Zenject run each row's injection
                // method, which supplies its fallback competitor and container.
                view = view ?? _diContainer.InstantiatePrefab(historyItemViewPrefab, historyListViewContainer).GetComponent<HistoryItemView>();
                view.Set(item.otherUserId, item.otherUserDisplayName, item.otherUserAvatarPartIds, item.otherUserLevel, item.score, item.coins, item.isGameStarter, item.otherUserPoints, item.userPoints, item.endDate, item.gameState, item.gameType);
                return view;
            }, delegate(GameHistoryServiceOutput item, HistoryItemView view)
            {
                // The third delegate, the click handler, is empty, so tapping a row triggers
                // nothing from this list.
                Destroy(view.gameObject);
            }, delegate
            {
            });
        }

        private void PopulateHistoryListView(GameHistoryServiceOutput[] histories)
        {
            // A null or empty result shows the empty state, hides the list and returns before Snap
            // is started.
            if (histories == null || histories.Length == 0)
            {
                zeroResultFoundGameObject.SetActive(true);
                historyListViewContainer.gameObject.SetActive(false);
                return;
            }
            else
            {
                zeroResultFoundGameObject.SetActive(false);
                historyListViewContainer.gameObject.SetActive(true);
                // Clears the old rows before adding new ones. With 35 entries, only the first 20
                // are added, and then the cap breaks the loop.
                _historyListView.Clear();
                int shownCount = 0;
                foreach (GameHistoryServiceOutput gameHistoryServiceOutput in histories)
                {
                    if (shownCount >= 20)
                    {
                        break;
                    }
                    _historyListView.AddItem(gameHistoryServiceOutput);
                    shownCount++;
                }
                _historyListView.Refresh();
            }
            StartCoroutine(Snap());
        }

        /// <summary>
        /// Waits for the end of the frame and forces a canvas update so positions reflect the new
        /// layout. It then takes the horizontal offset, in the scroll rect's local space, between
        /// the content's position and the world origin, subtracts 400, and writes the result as the
        /// content's vertical anchored position, keeping its x.
        /// </summary>
        private System.Collections.IEnumerator Snap()
        {
            yield return new WaitForEndOfFrame();
            Canvas.ForceUpdateCanvases();
            var i = ((Vector2)ScrollRect.transform.InverseTransformPoint(Content.position) - (Vector2)ScrollRect.transform.InverseTransformPoint(new Vector3(0, 0, 0))).x - 400;
            Content.anchoredPosition = new Vector2(Content.anchoredPosition.x, i);
        }

        /// <summary>
        /// Creates the list view, which PopulateHistoryListView later relies on.
        /// </summary>
        private void Start()
        {
            InitializeHistoryList();
        }
    }
}
