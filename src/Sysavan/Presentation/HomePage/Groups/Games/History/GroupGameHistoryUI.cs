/*
 * Page that lists finished group games and opens one in detail. Initialize fills a ListView from
 * the given histories. Clicking a row calls ViewGame, which fetches that game's full record and
 * hands it to the shared GroupGameStatusUI in History mode, hiding this page. Opening and closing
 * the page only toggle its GameObject.
 */
using System.Collections.Generic;
using Sysavan.Core;
using Sysavan.Core.Views;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.HomePage.Groups.Games.Status;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.GroupGames;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.HomePage.Groups.Games.History
{
    public class GroupGameHistoryUI : Page
    {
        public GroupGameHistoryItemView itemViewPrefab;
        public Transform listViewContainer;

        DiContainer _diContainer;
        IGroupGameService _groupGameService;
        ListView<GroupGameHistoryServiceOutput, GroupGameHistoryItemView> _listView;
        ServiceRunner _serviceRunner;

        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IGroupGameService groupGameService, DiContainer diContainer)
        {
            _serviceRunner = serviceRunner;
            _groupGameService = groupGameService;
            _diContainer = diContainer;
        }

        public void Initialize(List<GroupGameHistoryServiceOutput> histories)
        {
            // Built once and reused by later Initialize calls. The first delegate creates or
            // updates a row view, the second destroys a row, and the third handles a row click.
            _listView ??= new ListView<GroupGameHistoryServiceOutput, GroupGameHistoryItemView>(
                (item, view) =>
                {
                    // A null view means a new row. It is instantiated under listViewContainer
                    // through the DiContainer, so the row's own injections run.
                    view = view ?? _diContainer.InstantiatePrefab(itemViewPrefab, listViewContainer)
                        .GetComponent<GroupGameHistoryItemView>();
                    view.Set(item.currentGroup.badgeId, item.currentGroup.displayName, item.currentGroup.totalPoints,
                        item.opponentGroup.badgeId, item.opponentGroup.displayName, item.opponentGroup.totalPoints,
                        item.endDate);
                    return view;
                },
                (item, view) => { Destroy(view.gameObject); },
                ViewGame);

            // Clear runs before the new items are assigned, and Refresh then builds the rows from
            // them.
            _listView.Clear();
            _listView.items = histories;
            _listView.Refresh();
        }

        void ViewGame(GroupGameHistoryServiceOutput history)
        {
            AudioPlayer.instance.Play("AudioClick");

            ServiceResponse<GroupGameServiceOutput> serviceResponse = null;
            // Requests the full game record by the row's id; a retry repeats the request for the
            // same row.
            _serviceRunner.Run(_groupGameService.GetGameHistory(history.id, response => serviceResponse = response),
                false, AsyncTaskPriority.High).onFinish = () =>
            {
                if (serviceResponse.isHandled) return true;

                if (serviceResponse.isSucceeded)
                {
                    var groupGameUI = GroupGameUI.instance;
                    // This page is hidden, then the status page is opened with this page as
                    // parent. It is initialized with the fetched game plus the duration and
                    // entry-coin values read from GroupGameUI.instance.
                    gameObject.SetActive(false);
                    groupGameUI.groupGameStatusUI.Open(this);
                    groupGameUI.groupGameStatusUI.Initialize(serviceResponse.output, GroupGameStatusViewMode.History,
                        groupGameUI.gameDurationHours, groupGameUI.gameEntryCoins);
                    return true;
                }

                _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel).onRetry = () => ViewGame(history);
                return true;
            };
        }

        public override void OnOpen(bool initial)
        {
            gameObject.SetActive(true);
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
