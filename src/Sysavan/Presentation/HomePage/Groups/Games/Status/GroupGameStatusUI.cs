/*
 * Drives the group game status page. It loads or receives the game data, shows both groups'
 * totals, a countdown or a reward line depending on mode, and one list row per category whose play
 * button starts, resumes or refuses a round. Playing runs as a chain of service calls: StartGame
 * or ResumeGame, then ConfirmStartGame when needed, the get-ready screen, one question, and
 * ResumeGame again with the answer and the next index until the server reports the round finished,
 * after which GetCurrentGame reloads the game and Initialize redraws the page. Star clicks fetch a
 * finished turn's details and show its questions read-only. Each service call goes through
 * ServiceRunner, whose onFinish reads the response stored by that call's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Views;
using Sysavan.Domain.Enums;
using Sysavan.Domain.Games.Questions;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.HomePage.Home.GetReady;
using Sysavan.Presentation.HomePage.Home.Questions;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.GroupGames;
using Sysavan.Services.Models.GroupGames.Users;
using Sysavan.WebApi.Models.GroupGames;
using TMPro;
using UnityEngine;
using Zenject;
using Page = Sysavan.Core.Page;

namespace Sysavan.Presentation.HomePage.Groups.Games.Status
{
    public class GroupGameStatusUI : Page
    {
        /// <summary>
        /// Set by Initialize. It decides between the timer and the reward display, the play states
        /// built in CreateDataModelList, and whether other players' rounds can be opened in
        /// OnStarsClick.
        /// </summary>
        public GroupGameStatusViewMode viewMode { get; private set; }

        public GetReadyUI getReadyUI;

        [Header("ListView")] public GroupGameStatusItemView itemViewPrefab;

        /// <summary>
        /// Hide and Show always set this object and pseudoContent to opposite states, so exactly
        /// one of them is active after either call.
        /// </summary>
        public UnityEngine.GameObject pseudoBackground;

        public UnityEngine.GameObject pseudoContent;

        public QuestionUI questionUI;

        public RectTransform rewardContainer;

        public TextMeshProUGUI rewardText;

        public Transform listViewContainer;

        public GroupGameTotalStatus totalStatus;

        private IAccountService _accountService;

        private IApplicationService _applicationService;

        private DiContainer _diContainer;

        /// <summary>
        /// Holds the last data passed to Initialize. CalculateReward, CreateDataModelList, the list
        /// row factory and OnStarsClick all read it, so none of them may run before Initialize.
        /// </summary>
        private GroupGameServiceOutput _gameData;

        /// <summary>
        /// Updated by Initialize only in CurrentGame mode and zeroed in History mode.
        /// GetCurrentGame passes it back into Initialize, so reloading keeps the stored duration.
        /// </summary>
        private int _gameDurationHours;

        private int _gameEntryCoins;

        private IGroupGameService _groupGameService;

        private ListView<GroupGameStatusItemModel, GroupGameStatusItemView> _listView

            ;

        private ServiceRunner _serviceRunner;

        /// <summary>
        /// Non-null only while a current game's timer runs. Update compares it with server time,
        /// and both History mode and the time-up check set it back to null.
        /// </summary>
        private DateTime? _startDate;

        /// <summary>
        /// Raised with the result code when the game or round is not found, or when a start or
        /// resume comes back as Full.
        /// </summary>
        public event Action<ApiResultCode> onError;

        /// <summary>
        /// Raised at most once per Initialize in CurrentGame mode, when server time passes the
        /// start date plus the duration.
        /// </summary>
        public event Action onTimeIsUp;

        /// <summary>
        /// Fetches the running game and redraws the page with the stored duration and entry coins.
        /// A GameNotFound result goes to onError, and any other failure offers a retry that calls
        /// this method again.
        /// </summary>
        public void GetCurrentGame()
        {
            ServiceResponse<GroupGameServiceOutput> serviceResponse = null;
            _serviceRunner.Run(_groupGameService.GetCurrentGame(response =>
                {
                    serviceResponse = response;
                }))
                .onFinish = () =>
            {
                if (serviceResponse.isHandled)
                    return true;

                if (serviceResponse.isSucceeded)
                {
                    Initialize(serviceResponse.output, GroupGameStatusViewMode.CurrentGame,
                        _gameDurationHours, _gameEntryCoins);
                    return true;
                }

                if (serviceResponse.resultCode == ApiResultCode.GameNotFound)
                {
                    onError?.Invoke(serviceResponse.resultCode);
                    return true;
                }

                var messageBoxResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel);
                messageBoxResult.onRetry = GetCurrentGame;

                return true;
            };
        }

        /// <summary>
        /// Stores the data and mode and fills the score header. It then switches the header between
        /// a countdown and the reward line before rebuilding the list and showing the content.
        /// </summary>
        public void Initialize(GroupGameServiceOutput gameData, GroupGameStatusViewMode viewMode, int gameDurationHours,
            int gameEntryCoins)
        {
            this.viewMode = viewMode;
            _gameData = gameData;
            _gameEntryCoins = gameEntryCoins;

            totalStatus.Set(gameData.currentGroup.badgeId, gameData.currentGroup.displayName,
                gameData.currentGroup.totalPoints,
                gameData.opponentGroup.badgeId, gameData.opponentGroup.displayName,
                gameData.opponentGroup.totalPoints);

            switch (viewMode)
            {
                case GroupGameStatusViewMode.CurrentGame:
                    _startDate = gameData.startDate;
                    _gameDurationHours = gameDurationHours;
                    totalStatus.EnableTimer(gameData.startDate, gameDurationHours);

                    rewardContainer.gameObject.SetActive(false);
                    break;
                case GroupGameStatusViewMode.History:
                    // Clearing the start date keeps Update from firing onTimeIsUp for a past game.
                    _startDate = default;
                    _gameDurationHours = 0;
                    totalStatus.DisableTimer();

                    rewardContainer.gameObject.SetActive(true);
                    rewardText.text = $"جایزه تو: {CalculateReward()} سکه";
                    break;
            }

            // The list is built only after viewMode and _gameData are set, because row play states
            // depend on both.
            InitializeListView();
            Show();
        }

        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IAccountService accountService,
            IGroupGameService groupGameService, IApplicationService applicationService, DiContainer diContainer)
        {
            _serviceRunner = serviceRunner;
            _accountService = accountService;
            _groupGameService = groupGameService;
            _applicationService = applicationService;
            _diContainer = diContainer;
        }

        /// <summary>
        /// Hides this page's content rather than closing the page, then hands the category and
        /// question index to the get-ready screen. onHide is passed through, so the caller
        /// continues when that screen closes.
        /// </summary>
        public void ShowGetReadyUI(Category category, int questionIndex, Action<bool> onHide)
        {
            // The game music is started only when it is not already playing, so moving from one
            // question to the next does not restart it.
            if (!AudioPlayer.instance.IsPlay("AudioGameBackgroundMusic"))
                AudioPlayer.instance.Play("AudioGameBackgroundMusic");

            Hide();
            getReadyUI.Show(this, category, questionIndex, onHide);
        }


        /// <summary>
        /// Sums the stars of this user's finished teammate rounds and scales the total by the group
        /// result: 500 per star when the current group leads, 100 when it trails and 150 on a tie.
        /// For example, rounds of 3 and 2 stars in a won game give 5 * 500 = 2500 coins.
        /// </summary>
        private int CalculateReward()
        {
            // Rounds where the user is not the teammate, or that are unfinished, add nothing, and
            // the null-conditional skips rounds that have no teammate side.
            var totalPoints = _gameData.groupGameRounds.Where(round =>
                    round.teammateRound?.userId == _accountService.userId && round.teammateRound.finished)
                .Sum(round => round.teammateRound.starCount);

            var difference = _gameData.currentGroup.totalPoints - _gameData.opponentGroup.totalPoints;

            if (difference > 0) return totalPoints * 500;
            if (difference < 0) return totalPoints * 100;

            return totalPoints * 150;
        }

        /// <summary>
        /// Tells the service that play on the round is confirmed and calls onDone on success. A
        /// failure offers a retry that repeats the same confirmation with the same continuation.
        /// </summary>
        private void ConfirmStartGame(Category category, long roundId, Action onDone)
        {
            ServiceResponse serviceResponse = null;
            _serviceRunner.Run(_groupGameService.ConfirmStartGame(roundId,
                    response => { serviceResponse = response; }))
                .onFinish = () =>
            {
                if (serviceResponse.isHandled)
                    return true;

                if (serviceResponse.isSucceeded)
                {
                    onDone();
                    return true;
                }


                var messageBoxResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel);
                messageBoxResult.onRetry = () => { ConfirmStartGame(category, roundId, onDone); };

                return true;
            };
        }

        /// <summary>
        /// Builds one row per category holding that category's rounds and picks its play state in
        /// this order. History mode disables every row, and so does a viewer who is not in the
        /// game. A pending unfinished round of this user makes only its own category resumable.
        /// Otherwise every row can start a new round until the user has two rounds.
        /// </summary>
        private List<GroupGameStatusItemModel> CreateDataModelList()
        {
            // Membership is checked by matching the account's user id against the game's user
            // list.
            var isInGame = _gameData.groupGameUsers.Any(u => u.id == _accountService.userId);

            GroupGameRoundServiceModel
                weHavePendingRound = null;
            if (isInGame)
                weHavePendingRound = _gameData.groupGameRounds.FirstOrDefault(g =>
                    g.teammateRound?.userId == _accountService.userId && !g.teammateRound.finished);

            var itemModels = new List<GroupGameStatusItemModel>();

            foreach (var category in _gameData.categories)
            {
                var item = new GroupGameStatusItemModel
                {
                    category = category,

                    rounds = _gameData.groupGameRounds.Where(round => round.category == category).ToArray(),
                    gameEntryCoins = _gameEntryCoins
                };
                itemModels.Add(item);

                if (viewMode == GroupGameStatusViewMode.History)
                {
                    item.playState = GroupGameStatusPlayState.Disable;
                }
                else if (!isInGame)
                {
                    item.playState = GroupGameStatusPlayState.Disable;
                }
                else if (weHavePendingRound != null)
                {
                    item.playState = weHavePendingRound.category == category
                        ? GroupGameStatusPlayState.Resume
                        : GroupGameStatusPlayState.Disable;
                }
                else
                {
                    // Counts every round where this user is the teammate, finished or not. Two
                    // such rounds give 2 and make every row Disable, while one gives Start on all
                    // rows.
                    var numberOfGamesPlayed = _gameData.groupGameRounds.Count(round =>
                        round.teammateRound?.userId == _accountService.userId);
                    if (numberOfGamesPlayed >= 2)
                        item.playState = GroupGameStatusPlayState.Disable;
                    else
                        item.playState = GroupGameStatusPlayState.Start;
                }
            }

            return itemModels;
        }

        /// <summary>
        /// Leaves the page open but swaps its content for the background while get-ready or
        /// question screens cover it; Show reverses this.
        /// </summary>
        private void Hide()
        {
            pseudoBackground.SetActive(true);
            pseudoContent.SetActive(false);
        }

        /// <summary>
        /// Creates the list view only on the first call and reuses it afterwards. Each call clears
        /// the old rows and rebuilds them from the current data.
        /// </summary>
        private void InitializeListView()
        {
            _listView ??= new ListView<GroupGameStatusItemModel, GroupGameStatusItemView>(
                (item, view) =>
                {
                    // A view that is passed in is reused. Otherwise a new row is instantiated
                    // through the container under listViewContainer, so it gets its injections.
                    view = view ?? _diContainer
                        .InstantiatePrefab(itemViewPrefab, listViewContainer)
                        .GetComponent<GroupGameStatusItemView>();

                    // Each row gets the full user list, its own model, the current mode, and
                    // handlers bound to its own item.
                    view.Set(_gameData.groupGameUsers, item, viewMode, () => { OnPlayButtonClick(item); },
                        tuple => { OnStarsClick(tuple.category, tuple.roundId, tuple.userId); });

                    return view;
                },
                (item, view) => { Destroy(view.gameObject); },
                item => { AudioPlayer.instance.Play("AudioClick"); });


            _listView.Clear();
            _listView.items = CreateDataModelList();
            _listView.Refresh();
        }

        /// <summary>
        /// Acts on the state computed in CreateDataModelList. Start opens a new round, Resume
        /// continues this user's unfinished round in that category, and Disable only shows an error
        /// prompt.
        /// </summary>
        private void OnPlayButtonClick(GroupGameStatusItemModel item)
        {
            AudioPlayer.instance.Play("AudioClick");

            switch (item.playState)
            {
                case GroupGameStatusPlayState.Start:
                    StartGame(item.category);
                    break;
                case GroupGameStatusPlayState.Resume:
                    // Resume is given only to the category that holds this user's pending round,
                    // so the search runs over that row's rounds.
                    var pendingRound = item.rounds.FirstOrDefault(round =>
                        round.teammateRound?.userId == _accountService.userId && !round.teammateRound.finished);

                    // When nothing has been answered yet, the resume runs ConfirmStartGame first.
                    // In every case play continues at the round's stored index, with no answer to
                    // submit.
                    ResumeGame(
                        roundId: pendingRound.id,
                        questionIndex: pendingRound.index,
                        category: item.category,
                        latestAnswer: null,
                        confirmStartGame: pendingRound.teammateRound.answeredCount == 0);
                    break;
                case GroupGameStatusPlayState.Disable:
                    _serviceRunner.Prompt("تو همه نوبتهای خودت رو بازی کردی", RetryMode.NoRetry, MessageType.Error);
                    break;
            }
        }

        /// <summary>
        /// Opens one side's finished turn of a round in read-only mode. The round is looked up by
        /// id with Single, and the user must be that round's teammate or competitor, otherwise the
        /// method throws.
        /// </summary>
        private void OnStarsClick(Category category, long roundId, long userId)
        {
            AudioPlayer.instance.Play("AudioClick");

            GroupGameRoundServiceModel _round =
                _gameData.groupGameRounds.Single(r => r.id == roundId); // getting specific round with right id

            UserRoundModel user;
            if (_round.teammateRound?.userId == userId)
                user = _round.teammateRound;
            else if (_round.competitorRound?.userId == userId)
                user = _round.competitorRound;
            else
                throw new InvalidOperationException("Can not find corresponding round: invalid userId");

            // An unfinished turn cannot be viewed, so a prompt is shown instead.
            if (!user.finished)
            {
                _serviceRunner.Prompt("نمیشه بازی ناتمام رو ببینی", RetryMode.NoRetry, MessageType.Error);
                return;
            }

            // In a current game, another player's turn is shown only once both sides of the round
            // are finished. The viewer's own finished turn is always shown, and in History mode
            // any finished turn is.
            if (viewMode == GroupGameStatusViewMode.CurrentGame && user.userId != _accountService.userId)
                if (_round.teammateRound?.finished != true || _round.competitorRound?.finished != true)
                {
                    _serviceRunner.Prompt("برای دیدن نتیجه این نوبت باید هر دو طرف بازی کنند", RetryMode.NoRetry,
                        MessageType.Error);
                    return;
                }

            ServiceResponse<TurnDetailsServiceOutput> serviceResponse = null;
            _serviceRunner.Run(_groupGameService.GetTurnDetails(roundId, userId, category,
                response => { serviceResponse = response; })).onFinish = () =>
            {
                if (serviceResponse.isHandled)
                    return true;

                if (serviceResponse.isSucceeded)
                {
                    // The whole page object is deactivated while the questions are shown and is
                    // reactivated by the close callback.
                    gameObject.SetActive(false);
                    ShowQuestionInViewMode(serviceResponse.output.questions, serviceResponse.output.answers, category,
                        () => { gameObject.SetActive(true); });
                    return true;
                }


                _serviceRunner.Prompt(serviceResponse, RetryMode.NoRetry);

                return true;
            };
        }

        /// <summary>
        /// Sends latestAnswer, which is null on the first call, through PlayGame and then continues
        /// the round. If the server reports the round finished, the music switches back and the
        /// game is reloaded. Otherwise the returned question is shown after the get-ready screen,
        /// and its answer feeds the next ResumeGame at index + 1. For example, resuming at index 2
        /// shows question 2, then calls ResumeGame at index 3 with that answer.
        /// </summary>
        private void ResumeGame(long roundId, int questionIndex, Category category,
            GroupGameAnswer latestAnswer, bool confirmStartGame = false)
        {
            ServiceResponse<PlayGameServiceOutput> serviceResponse = null;
            _serviceRunner
                .Run(_groupGameService.PlayGame(roundId, category, latestAnswer,
                    response => serviceResponse = response))
                .onFinish = () =>
            {
                if (serviceResponse.isHandled)
                    return true;

                if (serviceResponse.isSucceeded)
                {
                    if (serviceResponse.output.finished)
                    {
                        AudioPlayer.instance.Play("AudioBackgroundMusic");
                        GetCurrentGame();
                        return true;
                    }

                    // Confirmation runs before the get-ready screen, and only when the caller
                    // asked for it; the recursive calls pass false.
                    if (confirmStartGame)
                    {
                        ConfirmStartGame(category, roundId,
                            () =>
                            {
                                ShowGetReadyUI(category, questionIndex,
                                    forciblyClosed =>
                                    {
                                        ShowQuestionInAnswerMode(serviceResponse.output.question, category,
                                            questionIndex,
                                            answer => ResumeGame(roundId, questionIndex + 1, category, answer, false));
                                    });
                            });
                        return true;
                    }

                    ShowGetReadyUI(category, questionIndex,
                        forciblyClosed =>
                        {
                            ShowQuestionInAnswerMode(serviceResponse.output.question, category, questionIndex,
                                answer => ResumeGame(roundId, questionIndex + 1, category, answer, false));
                        });
                }
                else
                    switch (serviceResponse.resultCode)
                    {
                        case ApiResultCode.GameNotFound:
                        case ApiResultCode.NotFound:
                            onError?.Invoke(serviceResponse.resultCode);
                            break;
                        case ApiResultCode.Full:
                            onError?.Invoke(serviceResponse.resultCode);
                            break;

                        default:
                            // Retry repeats the same call with the same answer only when the
                            // internet was unreachable. Any other error restarts the application,
                            // and Quit exits it.
                            var messageBoxResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                            messageBoxResult.onRetry = () =>
                            {
                                if (serviceResponse.isInternetNotReachable)
                                    ResumeGame(roundId, questionIndex, category, latestAnswer);
                                else
                                    _applicationService.Restart();
                            };
                            messageBoxResult.onQuit = _applicationService.Quit;
                            break;
                    }

                return true;
            };
        }

        private void Show()
        {
            pseudoBackground.SetActive(false);
            pseudoContent.SetActive(true);
        }

        /// <summary>
        /// Opens one question for answering. The same Answer object is given to questionUI and read
        /// back in the close callback, so whatever it holds when the question closes becomes the
        /// submitted GroupGameAnswer. A null question throws before anything opens.
        /// </summary>
        private void ShowQuestionInAnswerMode(Question question, Category category, int index, Action<GroupGameAnswer> onDone)
        {
            if (question is null)
                throw new NullReferenceException("question parameter should not be null");

            var answerDTO = new Answer();

            questionUI.Open(this, null, forciblyClosed =>
                {
                    var answer = new GroupGameAnswer
                    {
                        answerJson = answerDTO.serializedAnswer,
                        rightAnswered = answerDTO.rightAnswered
                    };
                    onDone(answer);
                }, Difficulty.Hard, question, answerDTO, category,
                QuestionViewMode.Answer);
        }

        /// <summary>
        /// Converts each stored GroupGameAnswer to an Answer, keeping the order of the answers
        /// array. It then shows all the questions read-only and calls onDone when that view closes.
        /// </summary>
        private void ShowQuestionInViewMode(Question[] questions, GroupGameAnswer[] answers, Category category,
            Action onDone)
        {
            if (questions is null)
                throw new NullReferenceException("question parameter should not be null");

            var answerDTOs = answers.Select(answer => new Answer()
            {
                rightAnswered = answer.rightAnswered, serializedAnswer = answer.answerJson
            }).ToArray();

            questionUI.OpenAllInViewMode(this, null, forciblyClosed =>
                {
                    onDone();
                }, Difficulty.Hard, questions, answerDTOs, category);
        }

        /// <summary>
        /// Asks the service to start a round in the category. On success it deducts the entry coins
        /// from the local account data and confirms the start. It then shows the get-ready screen
        /// and question 0 from the start output, and hands that answer to ResumeGame at index 1.
        /// </summary>
        private void StartGame(Category category)
        {
            ServiceResponse<StartGameServiceOutput> Response = null;
            _serviceRunner.Run(
                    _groupGameService.StartGame(category, response => Response = response))
                .onFinish = () =>
            {
                if (Response.isHandled)
                    return true;

                if (Response.isSucceeded)
                {
                    // Only the locally held balance is reduced here, once per successful start.
                    _accountService.data.coins -= _gameEntryCoins;

                    ConfirmStartGame(category, Response.output.roundId,
                        () =>
                        {
                            ShowGetReadyUI(category, 0,
                                forciblyClosed =>
                                {
                                    ShowQuestionInAnswerMode(Response.output.question, category, 0, answer =>
                                        ResumeGame(Response.output.roundId, 1, category, answer));
                                });
                        });
                }
                else
                {
                    switch (Response.resultCode)
                    {
                        case ApiResultCode.GameNotFound:
                        case ApiResultCode.NotFound:
                            onError?.Invoke(Response.resultCode);
                            break;
                        case ApiResultCode.Full:
                            // A Full result shows an error prompt and raises onError only after
                            // that prompt is closed.
                            _serviceRunner.Prompt("تو همه نوبتهای خودت رو بازی کردی", RetryMode.NoRetry, MessageType.Error)
                                .onClose = () => { onError?.Invoke(Response.resultCode); };
                            break;

                        default:
                            var messageBoxResult = _serviceRunner.Prompt(Response, RetryMode.RetryOrQuit);
                            messageBoxResult.onRetry = () =>
                            {
                                if (Response.isInternetNotReachable)
                                    StartGame(category);
                                else
                                    _applicationService.Restart();
                            };
                            messageBoxResult.onQuit = _applicationService.Quit;
                            break;
                    }
                }

                return true;
            };
        }


        /// <summary>
        /// The remaining time is the duration minus the elapsed server time. Once it goes negative
        /// the event fires and the start date is cleared, so it fires only once. With 24 hours and
        /// a start 25 hours ago, the remainder is -1 hour and the event fires.
        /// </summary>
        private void Update()
        {
            if (_startDate == null) return;

            if ((TimeSpan.FromHours(_gameDurationHours) - (ServerTime.now - (DateTime)_startDate)).Ticks < 0)
            {
                onTimeIsUp?.Invoke();
                _startDate = default;
            }
        }

        /// <summary>
        /// Only the first open activates the object; later opens leave its active state alone.
        /// </summary>
        public override void OnOpen(bool initial)
        {
            if (initial)
                gameObject.SetActive(true);
        }

        protected override void CloseQuery()
        {
            base.CloseQuery();
        }

        /// <summary>
        /// Deactivates the object before the base close logic runs.
        /// </summary>
        protected override void OnClose()
        {
            gameObject.SetActive(false);
            base.OnClose();
        }
    }
}
