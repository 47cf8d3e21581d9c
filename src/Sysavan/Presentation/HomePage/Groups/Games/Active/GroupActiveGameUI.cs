/*
 * Runs the screen for a group game in progress. Initialize takes the group state and two
 * callbacks, fills the score header and timer, builds one list row per teammate paired with the
 * opponent at the same index, and stores the start date. Update then compares against server time
 * each frame and calls the time-is-up callback once the game duration has passed. The start button
 * plays a click sound and calls the start callback, so Initialize must run before it is pressed.
 */
using Sysavan.Core.Views;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.GroupGames;
using Sysavan.Services.Models.GroupGames.Users;
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Groups.Games.Active
{
    public class GroupActiveGameUI : MonoBehaviour
    {
        private IAccountService _accountService;
        private DiContainer _diContainer;
        private int _gameDurationHours;
        private Action _onStart;
        private Action _onTimeIsUp;
        private ServiceRunner _serviceRunner;
        private DateTime? _startDate;

        [Header("ListView")]

        public GroupActiveGameMemberItemView itemViewPrefab;
        public Button startButton;
        public Transform listViewContainer;
        private ListView<ActiveGameUsers, GroupActiveGameMemberItemView> _listView;
        public GroupGameTotalStatus totalStatus;

        public void Initialize(
            GroupStateServiceOutput groupState,
            Action onStart,
            Action onTimeIsUp
            )
        {
            _onStart = onStart;
            _onTimeIsUp = onTimeIsUp;

            _gameDurationHours = groupState.gameDurationHours;
            var currentGroup = groupState.activeGameDetails.currentGroup;
            var opponentGroup = groupState.activeGameDetails.opponentGroup;

            totalStatus.Set(currentGroup.badgeId, currentGroup.displayName, opponentGroup.badgeId, opponentGroup.displayName);
            totalStatus.EnableTimer(groupState.activeGameDetails.startDate, _gameDurationHours);

            InitializeListView(groupState);

            // Setting the start date last arms the check in Update; before Initialize it is null
            // and Update does nothing.
            _startDate = groupState.activeGameDetails.startDate;
        }

        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IAccountService accountService, DiContainer diContainer)
        {
            _serviceRunner = serviceRunner;
            _accountService = accountService;
            _diContainer = diContainer;
        }

        private void Awake()
        {
            startButton.onClick.AddListener(OnStartButtonClick);
        }

        private void InitializeListView(GroupStateServiceOutput groupState)
        {
            // The row count comes from users; opponents is read with the same index, so it must
            // hold at least as many entries.
            var items = new ActiveGameUsers[groupState.activeGameDetails.users.Length];

            for (int i = 0; i < items.Length; i++)
            {
                items[i] = new ActiveGameUsers
                {
                    teammate = groupState.activeGameDetails.users[i],
                    opponent = groupState.activeGameDetails.opponents[i]
                };
            }

            _listView = new ListView<ActiveGameUsers, GroupActiveGameMemberItemView>(
                items,
                (item, view) =>
                {
                    // A view is created through the container only when none is passed in, so the
                    // prefab's injections are applied; the finished-game counts come from each
                    // user's playedTime.
                    view = view ?? _diContainer.InstantiatePrefab(itemViewPrefab, listViewContainer).GetComponent<GroupActiveGameMemberItemView>();
                    view.Set(
                        item.teammate.id,
                        item.teammate.displayName,
                        item.teammate.avatarPartIds,
                        item.teammate.level,
                        item.teammate.playedTime,
                        item.opponent.id,
                        item.opponent.displayName,
                        item.opponent.avatarPartIds,
                        item.opponent.level,
                        item.opponent.playedTime
                    );

                    return view;
                },
                (item, view) =>
                {
                    // This delegate destroys the view's game object rather than keeping it for
                    // reuse.
                    Destroy(view.gameObject);
                },
                (item) =>
                {
                    AudioPlayer.instance.Play("AudioClick");
                }
            );
            _listView.Refresh();
        }

        private void OnStartButtonClick()
        {
            AudioPlayer.instance.Play("AudioClick");
            _onStart.Invoke();
        }

        private void Update()
        {
            if (_startDate == null)
            {
                return;
            }

            // Example: a start at 10:00 with a 24-hour duration finishes at 10:00 the next day,
            // and the first frame after that, when the remaining ticks go negative, fires the
            // callback.
            TimeSpan timeSpan = new TimeSpan(_gameDurationHours, 0, 0);
            var finishDate = _startDate + timeSpan;
            if ((finishDate - ServerTime.now).Value.Ticks < 0)
            {
                _onTimeIsUp?.Invoke();
                // Clearing the start date stops Update from firing the callback again.
                _startDate = null;
            }
        }
    }

    /// <summary>
    /// Pairs the teammate and the opponent shown in one row.
    /// </summary>
    public class ActiveGameUsers
    {
        public ActiveGameUserModel opponent;
        public ActiveGameUserModel teammate;
    }
}
