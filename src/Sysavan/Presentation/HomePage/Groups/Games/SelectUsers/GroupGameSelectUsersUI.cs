/*
 * Drives the screen where group members are chosen for a group game. Initialize shows the last
 * finished game's score if there is one, builds a sorted member list with an initial selection,
 * and updates the selected-count label. The start button checks the selection count against the
 * allowed participant numbers before calling onStart. Selection state lives in each row view
 * rather than in the model, so GetSelectedUsers reads it back from the views. Clicking the last
 * game fetches its history through the ServiceRunner and hands the result to onViewHistory.
 */
using System;
using System.Linq;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Views;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.GroupGames;
using Sysavan.Services.Models.GroupGames.Users;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Groups.Games.SelectUsers
{
    public class GroupGameSelectUsersUI : MonoBehaviour
    {
        [Header("ListView")] public GroupGameSelectMemberItemView itemViewPrefab;

        public Transform listViewContainer;
        public GroupGameTotalStatus latestGameStatus;
        public TextMeshProUGUI selectedUserCounterText;
        public Button startButton;
        private IAccountService _accountService;
        private DiContainer _diContainer;
        private IGroupGameService _groupGameService;

        private ListView<GroupStateUserModel, GroupGameSelectMemberItemView> _listView;
        private Action _onSelectUser;
        private Action _onStart;
        private Action<GroupGameServiceOutput> _onViewHistory;
        private int[] _participantNumbers;
        private ServiceRunner _serviceRunner;

        public GroupStateUserModel[] GetSelectedUsers()
        {
            // Queries each item's current row view, so the result depends on the views the list
            // has created and follows list order.
            return _listView.items
                .Where(item => _listView.GetView(item).selected)
                .ToArray();
        }

        public void Initialize(
            GroupStateServiceOutput data,
            int[] participantNumbers,
            long[] defaultSelection,
            Action onStart,
            Action<GroupGameServiceOutput> onViewHistory,
            Action onSelectUser
        )
        {
            _onStart = onStart;
            _onViewHistory = onViewHistory;
            _onSelectUser = onSelectUser;
            _participantNumbers = participantNumbers;

            // Hides the last-game panel when no game has finished yet, and fills and wires it only
            // otherwise.
            latestGameStatus.gameObject.SetActive(data.lastFinishedGame != null);
            if (data.lastFinishedGame != null)
            {
                latestGameStatus.Set(
                    data.lastFinishedGame.currentGroup.badgeId,
                    data.lastFinishedGame.currentGroup.displayName,
                    data.lastFinishedGame.currentGroup.totalPoints,
                    data.lastFinishedGame.opponentGroup.badgeId,
                    data.lastFinishedGame.opponentGroup.displayName,
                    data.lastFinishedGame.opponentGroup.totalPoints
                );

                // The closure captures data, so the history request always uses the id of the game
                // shown at Initialize time.
                latestGameStatus.SetOnClickListener(() =>
                {
                    AudioPlayer.instance.Play("AudioClick");
                    GetGameHistory(data.lastFinishedGame.id);
                });
            }

            InitializeListView(data.users.ToArray(), defaultSelection);
            UpdateSelectedUserCounter();
        }

        [Inject]
        public void InjectServices(
            ServiceRunner serviceRunner,
            IAccountService accountService,
            IGroupGameService groupGameService,
            DiContainer diContainer
        )
        {
            _serviceRunner = serviceRunner;
            _accountService = accountService;
            _groupGameService = groupGameService;
            _diContainer = diContainer;
        }

        public void SetCurrentUserVolunteerState(bool value)
        {
            // Writes the logged-in user's volunteer flag into the list model and invalidates only
            // that row, so its volunteer icon refreshes without rebuilding the list.
            var index = _listView.items.FindIndex(user => user.id == _accountService.userId);
            _listView.items[index].readyForGroupGame = value;
            _listView.InvalidateItemViewAt(index);
        }

        private void Awake()
        {
            startButton.onClick.AddListener(OnStartButtonClick);
        }

        private bool CheckIfNumberOfParticipantIsValid()
        {
            // Valid only when the selected count exactly equals one of the allowed numbers. With
            // allowed counts 3 and 5, selecting 4 fails and the error lists both counts joined by
            // the separator text.
            if (_participantNumbers.Any(number => GetSelectedUsers().Length == number))
                return true;

            var message =
                $"تعداد افرادی که برای شرکت در بازی گروهی انتخاب کردی باید {string.Join(" یا ", _participantNumbers)} باشه";

            DialogBoxManager.Get<MessageBox>()
                .Open("خطا", message, 9, MessageType.Error);

            return false;
        }

        private void GetGameHistory(long gameId)
        {
            ServiceResponse<GroupGameServiceOutput> serviceResponse = null;
            _serviceRunner.Run(_groupGameService.GetGameHistory(gameId, response => serviceResponse = response), false, AsyncTaskPriority.High).onFinish =
                () =>
                {
                    if (serviceResponse.isHandled)
                        return true;

                    if (serviceResponse.isSucceeded)
                    {
                        _onViewHistory(serviceResponse.output);
                        return true;
                    }

                    // Unhandled failures offer retry or cancel, and retry repeats the request for
                    // the same game id.
                    _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel).onRetry =
                        () => GetGameHistory(gameId);
                    return true;
                };
        }

        private void InitializeListView(GroupStateUserModel[] users, long[] defaultSelection)
        {
            // Volunteers come first, then higher scores, then lower ids. For example, ready users
            // with scores 50 and 40 precede a non-volunteer with 90, and each row's rank is its
            // position plus one.
            _listView = new ListView<GroupStateUserModel, GroupGameSelectMemberItemView>(
                users
                    .OrderByDescending(x => x.readyForGroupGame)
                    .ThenByDescending(x => x.score)
                    .ThenBy(x => x.id)
                    .ToArray(), (item, view) =>
                {
                    view ??= _diContainer
                        .InstantiatePrefab(itemViewPrefab, listViewContainer)
                        .GetComponent<GroupGameSelectMemberItemView>();

                    // With no defaultSelection, volunteers start selected. Otherwise exactly the
                    // listed user ids start selected, whether or not they volunteered.
                    view.Set(
                        item.id,
                        item.displayName,
                        item.avatarPartIds,
                        item.level,
                        item.score,
                        item.role,
                        _listView.GetItemIndex(item) + 1,
                        _accountService.userId == item.id,
                        item.readyForGroupGame,
                        defaultSelection == null
                            ? item.readyForGroupGame
                            : defaultSelection.Contains(item.id)
                    );

                    return view;
                }, (item, view) => { Destroy(view.gameObject); }, item =>
                {
                    AudioPlayer.instance.Play("AudioClick");
                    // Runs after the row has already toggled its own selection, so the counter
                    // reads the new state.
                    UpdateSelectedUserCounter();
                    _onSelectUser();
                }
            );

            _listView.Refresh();
        }

        private void OnStartButtonClick()
        {
            AudioPlayer.instance.Play("AudioClick");

            if (!CheckIfNumberOfParticipantIsValid())
                return;

            // Reached only once the selected count matches an allowed number.
            _onStart();
        }

        private void UpdateSelectedUserCounter()
        {
            selectedUserCounterText.text = $"تعداد کاربرهای انتخاب شده: {GetSelectedUsers().Length}";
        }
    }
}
