/*
 * Drives the screen shown while a group game search is running: it lists the group's members with
 * their volunteer state and lets the user cancel the search. Zenject injects the services, and
 * Initialize builds the list and stores the onSearch callback. The cancel button sends
 * StopSearching through the ServiceRunner, and the onFinish handler routes the response. Success
 * reports the search as stopped through onSearch(false), and an AlreadyDone result does so only
 * after its warning closes. A permission error only shows a message, and other failures offer
 * retry or quit.
 */
using System;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Views;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.GroupGames.Users;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Groups.Games.Search
{
    public class GroupGameSearchUI : MonoBehaviour
    {
        [Header("ListView")] public GroupGameSearchMemberItemView itemViewPrefab;

        public Transform listViewContainer;
        public Button cancelButton;
        private IAccountService _accountService;
        private IApplicationService _applicationService;
        private DiContainer _diContainer;
        private IGroupGameService _groupGameService;

        private ListView<GroupStateUserModel, GroupGameSearchMemberItemView> _listView;
        private Action<bool> _onSearch;
        private ServiceRunner _serviceRunner;
        /// <summary>
        /// Must run after injection, since building the list reads the account service and DI
        /// container. onSearch later receives false once the search is known to be stopped.
        /// </summary>
        public void Initialize(
            GroupStateUserModel[] users,
            Action<bool> onSearch
        )
        {
            InitializeListView(users);
            _onSearch = onSearch;
        }

        [Inject]
        public void InjectServices(
            ServiceRunner serviceRunner,
            IAccountService accountService,
            IGroupGameService groupGameService,
            IApplicationService applicationService,
            DiContainer diContainer
        )
        {
            _serviceRunner = serviceRunner;
            _accountService = accountService;
            _groupGameService = groupGameService;
            _applicationService = applicationService;
            _diContainer = diContainer;
        }

        /// <summary>
        /// Updates the logged-in user's readyForGroupGame flag in the list model and invalidates
        /// only that row, so the volunteer icon changes without rebuilding the list.
        /// </summary>
        public void SetCurrentUserVolunteerState(bool value)
        {
            var index = _listView.items.FindIndex(user => user.id == _accountService.userId);
            _listView.items[index].readyForGroupGame = value;
            _listView.InvalidateItemViewAt(index);
        }

        private void Awake()
        {
            cancelButton.onClick.AddListener(
                () =>
                {
                    AudioPlayer.instance.Play("AudioClick");
                    CancelSearch();
                });
        }

        private void CancelSearch()
        {
            // Captured by the callback closure so the onFinish handler can inspect the result of
            // this particular request.
            ServiceResponse serviceResponse = null;
            _serviceRunner.Run(_groupGameService.StopSearching(response => serviceResponse = response), false, AsyncTaskPriority.High).onFinish =
                () =>
                {
                    if (serviceResponse.isHandled)
                        return true;

                    if (serviceResponse.isSucceeded)
                    {
                        _onSearch(false);
                        return true;
                    }

                    MessageBoxResult messageBoxResult = null;
                    switch (serviceResponse.resultCode)
                    {
                        // Another user already cancelled. onSearch(false) runs only when the
                        // warning is closed, and messageBoxResult stays null, so no retry or quit
                        // handlers are attached.
                        case ApiResultCode.AlreadyDone:
                            _serviceRunner.Prompt(
                                "کاربر دیگه‌ای جستجوی بازی گروهی رو لغو کرده",
                                RetryMode.NoRetry,
                                MessageType.Warning
                            ).onClose += () => { _onSearch(false); };

                            break;

                        case ApiResultCode.PermissionNotAllowed:
                            messageBoxResult = _serviceRunner.Prompt(
                                "دسترسی این کار رو نداری",
                                RetryMode.NoRetry,
                                MessageType.Error
                            );

                            break;

                        default:
                            messageBoxResult = _serviceRunner.Prompt(
                                serviceResponse,
                                RetryMode.RetryOrQuit
                            );

                            break;
                    }

                    // Null only after the AlreadyDone branch, which needs no retry or quit wiring.
                    if (messageBoxResult == null)
                        return true;

                    // Retrying repeats the cancel request only when the failure was an unreachable
                    // network; every other failure restarts the application instead.
                    messageBoxResult.onRetry = () =>
                    {
                        if (serviceResponse.isInternetNotReachable)
                            CancelSearch();
                        else
                            _applicationService.Restart();
                    };

                    messageBoxResult.onQuit = _applicationService.Quit;

                    return true;
                };
        }

        private void InitializeListView(GroupStateUserModel[] users)
        {
            // The destroy delegate removes a row's game object, and the item delegate here only
            // plays the click sound.
            _listView = new ListView<GroupStateUserModel, GroupGameSearchMemberItemView>(
                users
                , (item, view) =>
                {
                    // Instantiates a row through the DI container only when no view exists yet, so
                    // the prefab gets its injections. An existing view is reused and just
                    // refreshed by Set.
                    view ??= _diContainer
                        .InstantiatePrefab(itemViewPrefab, listViewContainer)
                        .GetComponent<GroupGameSearchMemberItemView>();

                    // Rank is the item's list position plus one, so the array order given to
                    // Initialize is the displayed ranking. The current-user flag compares ids with
                    // the account service.
                    view.Set(
                        item.id,
                        item.displayName,
                        item.avatarPartIds,
                        item.level,
                        item.score,
                        item.role,
                        _listView.GetItemIndex(item) + 1,
                        _accountService.userId == item.id,
                        item.readyForGroupGame
                    );

                    return view;
                }, (item, view) => { Destroy(view.gameObject); }, item => { AudioPlayer.instance.Play("AudioClick"); }
            );

            _listView.Refresh();
        }
    }
}
