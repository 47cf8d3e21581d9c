/*
 * Routes game hub server events into the home page UI, account data and startup game data. Bind
 * attaches every handler and Unbind detaches the same set. SetDependencies has to supply the UI
 * objects before events arrive, because the handlers reach into _homePageUI, _gameMenuUI and
 * _groupContainerUI without null checks. Each of the four game-finished events first tries to
 * force-close the get-ready or question screen of that game. If neither is showing, the handler
 * falls back to OnGameUpdated, which refetches the game through the ServiceRunner and rebinds the
 * game menu.
 */
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.HomePage;
using Sysavan.Presentation.HomePage.Groups;
using Sysavan.Presentation.HomePage.Home.GameMenu;
using Sysavan.Presentation.HomePage.Home.GetReady;
using Sysavan.Presentation.HomePage.Home.Questions;
using Sysavan.Presentation.Notifications;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Presentation.WebSocket.Models;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Startup.GameData;

namespace Sysavan.Presentation.WebSocket
{
    public class GameHubBinder
    {
        readonly IAccountService _accountService;
        readonly IApplicationService _applicationService;
        readonly IGameHelperService _gameHelperService;
        readonly IGameHub _gameHub;
        readonly IMessagingService _messagingService;
        readonly ServiceRunner _serviceRunner;
        readonly IStartupService _startupService;
        /// <summary>
        /// These three UI references are filled by SetDependencies rather than the constructor, so
        /// they are null until that call has run.
        /// </summary>
        GameMenuUI _gameMenuUI;
        GroupContainerUI _groupContainerUI;
        HomePageUI _homePageUI;

        public GameHubBinder(IGameHub gameHub, ServiceRunner serviceRunner, IGameHelperService gameHelperService, IStartupService startupService, IAccountService accountService, IApplicationService applicationService)
        {
            _gameHub = gameHub;
            _serviceRunner = serviceRunner;
            _gameHelperService = gameHelperService;
            _startupService = startupService;
            _accountService = accountService;
            _applicationService = applicationService;
        }

        /// <summary>
        /// C# events keep duplicate delegates, so calling Bind twice would run each handler twice
        /// per event; pair each Bind with one Unbind.
        /// </summary>
        public void Bind()
        {
            _gameHub.onDisconnect += OnDisconnect;
            _gameHub.onGameMessage += OnGameMessage;
            _gameHub.onGameUpdated += OnGameUpdated;
            _gameHub.onJoinedGroup += OnJoinedGroup;
            _gameHub.onKickedFromGroup += OnKickedFromGroup;
            _gameHub.onNews += OnNews;
            _gameHub.onRejectFriendlyMatch += OnRejectFriendlyMatch;
            _gameHub.onReportReplied += OnReportReplied;
            _gameHub.onRequestFriendlyMatch += OnRequestFriendlyMatch;
            _gameHub.onFinishedFriendlyGameTimeForWinner += OnFinishedFriendlyGameTimeForWinner;
            _gameHub.onFinishedFriendlyGameTimeForLoser += OnFinishedFriendlyGameTimeForLoser;
            _gameHub.onFinishedRankedGameTimeForWinner += OnFinishedRankedGameTimeForWinner;
            _gameHub.onFinishedRankedGameTimeForLoser += OnFinishedRankedGameTimeForLoser;
            _gameHub.onUserDetailsUpdated += OnUserDetailsUpdated;
        }

        /// <summary>
        /// Also registers the home page with the static NotificationManager, which the group join
        /// and kick handlers below enqueue into.
        /// </summary>
        public void SetDependencies(GameMenuUI gameMenuUI, HomePageUI homePageUI, GroupContainerUI groupContainerUI)
        {
            _gameMenuUI = gameMenuUI;
            _homePageUI = homePageUI;
            _groupContainerUI = groupContainerUI;

            NotificationManager.SetHomePageUI(_homePageUI);
        }

        /// <summary>
        /// Removes the same fourteen handlers that Bind added; removing a delegate that was never
        /// attached is a no-op for C# events.
        /// </summary>
        public void Unbind()
        {
            _gameHub.onDisconnect -= OnDisconnect;
            _gameHub.onGameMessage -= OnGameMessage;
            _gameHub.onGameUpdated -= OnGameUpdated;
            _gameHub.onJoinedGroup -= OnJoinedGroup;
            _gameHub.onKickedFromGroup -= OnKickedFromGroup;
            _gameHub.onNews -= OnNews;
            _gameHub.onRejectFriendlyMatch -= OnRejectFriendlyMatch;
            _gameHub.onReportReplied -= OnReportReplied;
            _gameHub.onRequestFriendlyMatch -= OnRequestFriendlyMatch;
            _gameHub.onFinishedFriendlyGameTimeForWinner -= OnFinishedFriendlyGameTimeForWinner;
            _gameHub.onFinishedFriendlyGameTimeForLoser -= OnFinishedFriendlyGameTimeForLoser;
            _gameHub.onFinishedRankedGameTimeForWinner -= OnFinishedRankedGameTimeForWinner;
            _gameHub.onFinishedRankedGameTimeForLoser -= OnFinishedRankedGameTimeForLoser;
            _gameHub.onUserDetailsUpdated -= OnUserDetailsUpdated;
        }

        /// <summary>
        /// Returns true only when the get-ready or question screen is open, on top (isHead) and
        /// showing the given game, in which case that screen is force-closed; get-ready is checked
        /// first. An event for another game, or no screen on top, returns false.
        /// </summary>
        bool CloseQuestionUIIfPlaying(long gameId)
        {
            var getReadyUI = _homePageUI.homeUI.gameMenuUI.gameStatusUI.getReadyUI;
            if (getReadyUI.isOpen && getReadyUI.isHead && _homePageUI.homeUI.gameMenuUI.gameStatusUI.game.id == gameId)
            {
                getReadyUI.ForceClose();
                return true;
            }

            var questionUI = _homePageUI.homeUI.gameMenuUI.gameStatusUI.questionUI;
            if (questionUI.isOpen && questionUI.isHead && _homePageUI.homeUI.gameMenuUI.gameStatusUI.game.id == gameId)
            {
                questionUI.ForceClose();
                return true;
            }

            return false;
        }

        void OnDisconnect()
        {

        }

        /// <summary>
        /// All four finish handlers follow this pattern: closing the in-game screen replaces the
        /// refetch, otherwise the game data and menu are refreshed through OnGameUpdated.
        /// </summary>
        void OnFinishedFriendlyGameTimeForLoser(long gameId)
        {
            if (CloseQuestionUIIfPlaying(gameId))
                return;

            OnGameUpdated(gameId);
        }

        void OnFinishedFriendlyGameTimeForWinner(long gameId)
        {
            if (CloseQuestionUIIfPlaying(gameId))
                return;

            OnGameUpdated(gameId);
        }

        void OnFinishedRankedGameTimeForLoser(long gameId)
        {
            if (CloseQuestionUIIfPlaying(gameId))
                return;

            OnGameUpdated(gameId);
        }

        void OnFinishedRankedGameTimeForWinner(long gameId)
        {
            if (CloseQuestionUIIfPlaying(gameId))
                return;

            OnGameUpdated(gameId);
        }

        void OnGameMessage(long gameId, string message)
        {
            // The message goes to the game menu first, then the account's chatBlocked flag is
            // cleared.
            _homePageUI.homeUI.gameMenuUI.OnNewChatMessage(gameId, message);
            _accountService.data.chatBlocked = false;
        }

        /// <summary>
        /// The service callback stores its response in the captured local, and onFinish reads it
        /// after the low-priority run completes, so the response is already set when it is checked.
        /// </summary>
        void OnGameUpdated(long gameId)
        {
            ServiceResponse<Domain.Games.Game> response = null;
            _serviceRunner
               .RunAsLowPriority(() => _gameHelperService.GetGame(gameId, (ServiceResponse<Domain.Games.Game> r) => response = r))
               .onFinish = () =>
               {
                   if (response.isSucceeded)
                   {
                       // The menu is rebound only after a successful fetch; a failed fetch leaves
                       // the current UI as it is.
                       _homePageUI.homeUI.gameMenuUI.RebindUI();
                   }

                   // The bool goes back to the runner as the finish result: success or an HTTP 400
                   // count as finished, and any other failure returns false for the ServiceRunner
                   // to handle.
                   return response.isSucceeded || response.httpStatusCode == 400;
               };
        }

        void OnJoinedGroup()
        {
            // Shows a green notification, then has the group container join the current group; the
            // kick handler below mirrors this with a red notice and LeaveGroup.
            NotificationManager.Enqueue(NotificationColor.Green, "درخواست عضویتت در گروه پذیرفته شد");
            _groupContainerUI.JoinCurrentGroup();
        }

        void OnKickedFromGroup()
        {
            NotificationManager.Enqueue(NotificationColor.Red, "عضویتت در گروه لغو شده");
            _groupContainerUI.LeaveGroup();
        }

        void OnNews()
        {
            // Only the unread news counter on account data changes here; no UI is refreshed by
            // this handler.
            _accountService.data.notSeenNewsCount++;
        }

        void OnRejectFriendlyMatch(long rejecterUserId)
        {

        }

        void OnReportReplied(Domain.Enums.ReportType reportType)
        {
            // The report counters live on startup game data, so an event that arrives before it
            // has loaded is dropped entirely.
            if (_startupService.gameData == null)
                return;

            // Each known report type bumps its own unread counter; an unlisted type changes no
            // counter, but the home page counter is still refreshed.
            switch (reportType)
            {
                case Domain.Enums.ReportType.Content:
                    _startupService.gameData.notSeenReportCount.content++;
                    break;
                case Domain.Enums.ReportType.Bug:
                    _startupService.gameData.notSeenReportCount.bug++;
                    break;
                case Domain.Enums.ReportType.SuggestNewFeature:
                    _startupService.gameData.notSeenReportCount.suggestNewFeature++;
                    break;
                case Domain.Enums.ReportType.Criticism:
                    _startupService.gameData.notSeenReportCount.criticism++;
                    break;
                case Domain.Enums.ReportType.Payment:
                    _startupService.gameData.notSeenReportCount.payment++;
                    break;
            }

            _homePageUI.UpdateUnreadReportsCounter();
        }

        void OnRequestFriendlyMatch(RequestFriendlyMatchModel model)
        {
            // Copies the hub model into a service model, with the model's id becoming userId, and
            // appends it to the pending friendly requests. Unlike OnReportReplied, gameData is
            // read without a null check, so it must already be loaded.
            _startupService.gameData.friendlyGameRequests.Add(new GameRequestServiceModel
            {
                avatarPartIds = model.avatarPartIds,
                displayName = model.displayName,
                level = model.level,
                score = model.score,
                userId = model.id
            });

            // Prompting comes after the add, so the prompt can see the new request in
            // friendlyGameRequests.
            _gameMenuUI.PromptFriendlyGameRequests();
        }

        void OnUserDetailsUpdated(UserDetailsModel userDetails)
        {
            // Overwrites only coins, experience, level and score from the server payload; all
            // other account fields keep their local values.
            _accountService.data.coins = userDetails.coins;
            _accountService.data.experience = userDetails.experience;
            _accountService.data.level = userDetails.level;
            _accountService.data.score = userDetails.score;
        }
    }
}
