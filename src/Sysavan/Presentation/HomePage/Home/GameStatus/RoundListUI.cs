/*
 * Renders one game's rounds in a list and runs the local user's turn in the latest round. SetGame
 * resets the list and status button, and UpdateUI redraws every round from the game model. A Play
 * click picks a category if needed, loads questions, then ShowUnaskedQuestions loops through the
 * unanswered questions. OnAskedQuestions then submits the answers, refreshes the game and raises
 * onAnswersSubmitted. Each server call runs through the ServiceRunner; a closure captures the
 * response and the task's onFinish handler reads it, turning failures into prompts that retry,
 * restart or quit.
 */
using System;
using System.Linq;
using Sysavan.Core.Dialogs;
using Sysavan.Domain.Enums;
using Sysavan.Domain.Games;
using Sysavan.Domain.Games.Questions;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.HomePage.Home.GameStatus.RoundListViews;
using Sysavan.Presentation.HomePage.Home.GameStatus.RoundListViews.TurnStates;
using Sysavan.Presentation.HomePage.Home.Questions;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.GameStatus
{
    /// <summary>
    /// InjectServices must run and gameStatusUI must be assigned before SetGame, because SetGame
    /// redraws through gameStatusUI and reads the account's user id.
    /// </summary>
    public class RoundListUI : MonoBehaviour
    {
        public RoundListView roundListView;
        public StatusButton statusButton;

        /// <summary>
        /// Only SetGame assigns this, and every flow below reads it, so SetGame must come before
        /// any button click.
        /// </summary>
        public Game game { get; private set; }

        public GameStatusUI gameStatusUI { get; set; }

        /// <summary>
        /// Becomes true on a Play click and false again when the questions are finished or forcibly
        /// closed because time ran out.
        /// </summary>
        public bool isPlaying { get; private set; }

        private IAccountService _accountService;
        private IApplicationService _applicationService;

        private IGameHelperService _gameHelperService;

        private IGameService _gameService;

        /// <summary>
        /// Set after a successful submit and passed to ShowRewardUI when a finished SilentModePch
        /// game has not shown its reward yet, then cleared; SetGame also clears it so a new game
        /// starts unflagged.
        /// </summary>
        private bool _hasSubmittedAnswersAlready;
        private ServiceRunner _serviceRunner;

        private ITutorialService _tutorialService;

        /// <summary>
        /// Raised only after the answers were submitted and the following game update succeeded.
        /// </summary>
        public event Action<RoundListUI> onAnswersSubmitted;

        [Inject]
        public void InjectServices(ServiceRunner serviceRunner,
            IAccountService accountService,
            IGameService gameService,
            IGameHelperService gameHelperService,
            ITutorialService tutorialService,
            IApplicationService applicationService)
        {
            _serviceRunner = serviceRunner;
            _accountService = accountService;
            _gameService = gameService;
            _gameHelperService = gameHelperService;
            _tutorialService = tutorialService;
            _applicationService = applicationService;
        }

        /// <summary>
        /// Rows are later addressed by (int)round.roundNumber in UpdateItemAt, so the four inactive
        /// placeholders are added up front for UpdateListViewWithRound to overwrite.
        /// </summary>
        public void SetGame(Game game)
        {
            this.game = game;
            _hasSubmittedAnswersAlready = false;

            roundListView.Initialize();
            roundListView.RemoveAllRounds();
            roundListView.AddInactiveItem();
            roundListView.AddInactiveItem();
            roundListView.AddInactiveItem();
            roundListView.AddInactiveItem();

            // The button starts in Play mode, but UpdateUI right after sets the mode that matches
            // the latest round's state.
            statusButton.Initialize(StatusButton.Mode.Play, game, StatusButton_OnClick, StatusButton_OnFriendlyGameButtonClick);

            UpdateUI();
        }

        /// <summary>
        /// Loads the round's questions before play. If the response is already handled, nothing
        /// more happens. On success onDone continues the chain. If time is up, an info prompt shows
        /// and UpdateGame(null) refreshes the view when it closes. Otherwise, Retry calls this
        /// method again only when the internet was unreachable and restarts the application for any
        /// other failure; Quit closes it.
        /// </summary>
        private void LoadQuestions(GameRound round, Action onDone)
        {
            // The service callback stores the response here, and the onFinish handler reads it.
            ServiceResponse<Question[]> serviceResponse = null;
            var questionLoader = _serviceRunner.Run(
                _gameHelperService.LoadQuestions(game, round, response => { serviceResponse = response; }),
                false,
                AsyncTaskPriority.High);

            questionLoader.onFinish = () =>
            {
                if (serviceResponse.isHandled) return true;

                if (serviceResponse.isSucceeded)
                {
                    print("Loaded questions");

                    onDone();

                    return true;
                }

                if (serviceResponse.resultCode == ApiResultCode.GameTimeIsUp)
                {
                    // onDone is not called here, so the play chain ends and only the game view is
                    // refreshed.
                    _serviceRunner.Prompt("وقتت تموم شد", RetryMode.NoRetry, MessageType.Info).onClose += () => { UpdateGame(null); };
                    return true;
                }

                var messageBoxTask = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);

                messageBoxTask.onRetry += () =>
                {
                    if (serviceResponse.isInternetNotReachable)
                        LoadQuestions(round, onDone);
                    else
                        _applicationService.Restart();
                };

                messageBoxTask.onQuit += () => { _applicationService.Quit(); };

                return true;
            };
        }

        /// <summary>
        /// Same loading flow, used when an already played round is opened for viewing and has no
        /// questions yet. There is no time-up branch, because nothing is being answered.
        /// </summary>
        private void LoadQuestionsForViewMode(GameRound round, Action onDone)
        {
            ServiceResponse<Question[]> serviceResponse = null;

            var questionLoader = _serviceRunner.Run(
                _gameHelperService.LoadQuestions(game, round, response => { serviceResponse = response; }),
                false,
                AsyncTaskPriority.High);

            questionLoader.onFinish = () =>
            {
                if (serviceResponse.isHandled) return true;

                if (serviceResponse.isSucceeded)
                {
                    print("Loaded questions for view mode");

                    onDone();

                    return true;
                }

                var messageBoxTask = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);

                messageBoxTask.onRetry += () =>
                {
                    if (serviceResponse.isInternetNotReachable)
                        LoadQuestions(round, onDone);
                    else
                        _applicationService.Restart();
                };

                messageBoxTask.onQuit += () => { _applicationService.Quit(); };

                return true;
            };
        }

        /// <summary>
        /// Tells the server the questions of the user's latest turn were seen, but only before the
        /// first answer. Once the turn has answers, it goes straight to onDone. A 404 is treated
        /// like success. Other failures show a Retry/Cancel prompt; only Retry is wired, so Cancel
        /// leaves onDone uncalled and the play chain stops there.
        /// </summary>
        private void MarkQuestionsAsSeenIfNot(Action onDone)
        {
            var latestRound = game.GetLatestRound();
            GameTurn turn = game.GetTurnByRound(latestRound, _accountService.userId);
            if (turn.answers?.Count > 0)
            {
                onDone();
                return;
            }

            ServiceResponse serviceResponse = null;

            var markAsSeen = _serviceRunner.Run(
                _gameService.MarkQuestionsAsSeen(game.id, turn.id, response => { serviceResponse = response; }),
                false,
                AsyncTaskPriority.High);

            markAsSeen.onFinish += () =>
            {
                if (serviceResponse.isHandled) return true;

                if (serviceResponse.isSucceeded)
                {
                    onDone();
                    return true;
                }

                if (serviceResponse.httpStatusCode == 404)
                {
                    onDone();
                    return true;
                }

                var messageBoxTask = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel);

                messageBoxTask.onRetry = () => { MarkQuestionsAsSeenIfNot(onDone); };

                return true;
            };
        }

        private void OnAnswersSubmitted()
        {
            onAnswersSubmitted?.Invoke(this);
        }

        /// <summary>
        /// Runs once no unanswered question is left. It restores the status screen and redraws it,
        /// then submits. Only after the submit does UpdateGame fetch the new state and raise
        /// onAnswersSubmitted.
        /// </summary>
        private void OnAskedQuestions()
        {
            isPlaying = false;

            gameStatusUI.Show();
            gameStatusUI.SetHeaderVisibility(true);

            UpdateUI();

            SubmitAnswers(() => { UpdateGame(OnAnswersSubmitted); });
        }

        /// <summary>
        /// Time ran out during play: nothing is submitted here, and the status screen takes over
        /// through OnTimeIsUp.
        /// </summary>
        private void OnForceCloseDueToTimesUp()
        {
            isPlaying = false;

            gameStatusUI.Show();
            gameStatusUI.SetHeaderVisibility(true);

            gameStatusUI.OnTimeIsUp();
        }

        private void PageNavigation_OnPageHide()
        {
        }

        private void PageNavigation_OnPageShowed()
        {
        }

        private void PageNavigation_OnPageShowing()
        {
        }

        /// <summary>
        /// Asks the server for a friendly match with userId. When the daily count is zero, no
        /// request is sent and onDone runs after the info prompt closes. The three known refusal
        /// codes get NoRetry info prompts. Any other failure gets RetryOrQuit, where Retry
        /// re-requests only if the internet was unreachable and otherwise restarts.
        /// </summary>
        private void RequestFriendlyGame(long userId, Action onDone)
        {
            if (_gameHelperService.numberOfFriendlyGamesLeftPerDay == 0)
            {
                _serviceRunner.Prompt("تعداد بازی دوستانه امروزت تموم شده", RetryMode.NoRetry, MessageType.Info).onClose +=
                    () => { onDone?.Invoke(); };
                return;
            }

            ServiceResponse serviceResponse = null;

            var requestFriendlyGame = _serviceRunner.Run(
                _gameHelperService.RequestFriendlyMatch(userId, response => { serviceResponse = response; }),
                false, AsyncTaskPriority.High);

            requestFriendlyGame.onFinish = () =>
            {
                if (serviceResponse.isHandled) return true;

                if (serviceResponse.isSucceeded)
                {
                    onDone();
                    return true;
                }

                MessageBoxResult messageBoxTask;

                switch (serviceResponse.resultCode)
                {
                    case ApiResultCode.FriendlyGameAlreadyExists:
                        messageBoxTask = _serviceRunner.Prompt("یک بازی تمام نشده با این کاربر داری", RetryMode.NoRetry, MessageType.Info);
                        break;
                    case ApiResultCode.FriendlyGameBlocked:
                        messageBoxTask = _serviceRunner.Prompt("این کاربر بازی دوستانه رو مسدود کرده", RetryMode.NoRetry, MessageType.Info);
                        break;
                    case ApiResultCode.RequestIsPending:
                        messageBoxTask = _serviceRunner.Prompt("درخواست در انتظار تایید است", RetryMode.NoRetry, MessageType.Info);
                        break;
                    default:
                        messageBoxTask = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                        break;
                }

                messageBoxTask.onRetry = () =>
                {
                    if (serviceResponse.isInternetNotReachable)
                        RequestFriendlyGame(userId, onDone);
                    else
                        _applicationService.Restart();
                };

                messageBoxTask.onQuit = _applicationService.Quit;

                return true;
            };
        }

        /// <summary>
        /// Marks the latest question as started, then shows it. The question UI fills the empty
        /// Answer object. The first callback passes the answer's correctness and serialized form to
        /// EndAnswerLatestQuestion. The close callback goes to the time-up path if the close was
        /// forced, otherwise to onDone.
        /// </summary>
        private void ShowQuestionInAnswerMode(Question question, Action onDone)
        {
            if (question == null) throw new NullReferenceException("question parameter should not be null");

            _gameHelperService.StartAnswerLatestQuestion(game);

            var answerDTO = new Answer();
            var category = game.GetLatestRound().GetSelectedCategory().Value;

            gameStatusUI.ShowQuestionUI(question, answerDTO, category, QuestionViewMode.Answer, () =>
            {
                _gameHelperService.EndAnswerLatestQuestion(game, answerDTO.rightAnswered, answerDTO.serializedAnswer);
            }, (viewMode, forciblyClosed) =>
            {
                if (forciblyClosed) OnForceCloseDueToTimesUp();
                else onDone();
            });
        }

        /// <summary>
        /// Replays one answered question of a round, read-only. The index must be 0 to 2 and
        /// matches a circle in the row. If the round has no questions yet, they are loaded and this
        /// method runs again with the same arguments. The user's answer at the same index of the
        /// sorted answers is copied into the Answer shown. The status screen is hidden while the
        /// question is open and shown again when it closes.
        /// </summary>
        private void ShowQuestionInViewMode(GameRound round, int questionIndex, long userId)
        {
            if (questionIndex < 0 || questionIndex > 2)
                throw new IndexOutOfRangeException("questionIndex valid range is 0-2");

            if (round.GetQuestions()?.Length == 0)
            {
                LoadQuestionsForViewMode(round, () => { ShowQuestionInViewMode(round, questionIndex, userId); });
                return;
            }

            var question = round.GetQuestions()[questionIndex];
            var userAnswer = game.GetTurnByRound(round, userId).GetSortedAnswers()[questionIndex];
            var answer = new Answer
            {
                rightAnswered = userAnswer.rightAnswered,
                serializedAnswer = userAnswer.serializedAnswer
            };

            var category = round.GetSelectedCategory().Value;

            gameStatusUI.Hide();
            gameStatusUI.ShowQuestionUI(question, answer, category, QuestionViewMode.View, null, (mode, _) => { gameStatusUI.Show(); });
        }

        /// <summary>
        /// The tutorial can only appear before the first answer of the turn and only for a category
        /// whose tutorial has not been seen; in every other case onDone runs at once.
        /// </summary>
        private void ShowTutorialForGameTypeIfNotSeen(Action onDone)
        {
            var latestRound = game.GetLatestRound();
            var turn = game.GetTurnByRound(latestRound, _accountService.userId);
            var category = latestRound.GetSelectedCategory();

            if (turn.answers.Count > 0 || _tutorialService.IsSeenQuestionTutorial(category.Value))
            {
                onDone.Invoke();
                return;
            }

            gameStatusUI.questionUI.OpenTutorial(gameStatusUI, category.Value, (bool _) => { onDone(); });
        }

        /// <summary>
        /// Plays the remaining questions one at a time by calling itself after each answer. For
        /// example, with one answer already given, previousResults holds that one answer's
        /// correctness for the get-ready screen, and the next unanswered question is shown. The
        /// seen and tutorial checks run again on every pass but skip once the turn has answers.
        /// When GetLatestUnansweredQuestion returns null, the normal background music resumes and
        /// onDone runs.
        /// </summary>
        private void ShowUnaskedQuestions(Action onDone)
        {
            var question = _gameHelperService.GetLatestUnansweredQuestion(game);

            if (question == null)
            {
                AudioPlayer.instance.Play("AudioBackgroundMusic");
                onDone();
                return;
            }

            // Checked first so that the game music does not restart between questions.
            if (!AudioPlayer.instance.IsPlay("AudioGameBackgroundMusic"))
                AudioPlayer.instance.Play("AudioGameBackgroundMusic");

            var latestRound = game.GetLatestRound();
            var category = latestRound.GetSelectedCategory().Value;
            var previousResults = game.GetTurnByRound(latestRound, _accountService.userId)
                .GetSortedAnswers().Select(answer => answer.rightAnswered).ToArray();

            MarkQuestionsAsSeenIfNot(() =>
            {
                ShowTutorialForGameTypeIfNotSeen(() =>
                {
                    gameStatusUI.ShowGetReadyUI(category, previousResults, (forciblyClosed) =>
                    {
                        if (forciblyClosed) OnForceCloseDueToTimesUp();
                        else
                        {
                            ShowQuestionInAnswerMode(question, () => { ShowUnaskedQuestions(onDone); });
                        }
                    });
                });
            });
        }

        /// <summary>
        /// Every mode button shares this handler, so clicks are ignored unless the button is in
        /// Play mode.
        /// </summary>
        private void StatusButton_OnClick()
        {
            if (statusButton.mode != StatusButton.Mode.Play) return;

            isPlaying = true;

            var round = game.GetLatestRound();

            // When the round already has a category, questions load directly. Otherwise the chosen
            // category is stored and saved, and its row is redrawn before the questions load.
            if (round.GetSelectedCategory().HasValue)
            {
                gameStatusUI.SetHeaderVisibility(false);

                LoadQuestions(round, () => { ShowUnaskedQuestions(OnAskedQuestions); });
            }
            else
            {
                gameStatusUI.SetHeaderVisibility(false);

                gameStatusUI.ShowSelectGameCategoryUI(round, selectedCategory =>
                {
                    // Save game
                    round.SetSelectedCategory(selectedCategory);
                    _gameHelperService.Save(game);
                    UpdateListViewWithRound(round);

                    LoadQuestions(round, () =>
                    {
                        ShowUnaskedQuestions(OnAskedQuestions);
                    });
                });
            }
        }

        /// <summary>
        /// This button is only visible when GetCompetitor returns a competitor, so its id is read
        /// without a null check.
        /// </summary>
        private void StatusButton_OnFriendlyGameButtonClick()
        {
            var userId = game.GetCompetitor(_accountService.userId).id;
            RequestFriendlyGame(userId, () => { print("request sent"); });
        }

        /// <summary>
        /// Submits the latest turn's answers. On success, the third round of a SilentModePch game
        /// sets IsSkippingGameData on the home page and the reward flag is raised before onDone. If
        /// time is up, onDone still runs after the prompt, so the game update that follows still
        /// happens. Other failures retry only on lost connectivity and otherwise restart.
        /// </summary>
        private void SubmitAnswers(Action onDone)
        {
            ServiceResponse serviceResponse = null;

            var answerSubmitter = _serviceRunner.Run(
                _gameHelperService.SubmitLatestAnswers(game, response => { serviceResponse = response; }),
                false, AsyncTaskPriority.High);

            answerSubmitter.onFinish = () =>
            {
                if (serviceResponse.isHandled) return true;

                if (serviceResponse.isSucceeded)
                {
                    if (game.type == GameType.SilentModePch && game.GetLatestRound().roundNumber == GameRoundNumber.Three)
                        gameStatusUI.homePageUI.IsSkippingGameData = true;

                    _hasSubmittedAnswersAlready = true;

                    onDone();

                    return true;
                }

                if (serviceResponse.resultCode == ApiResultCode.GameTimeIsUp)
                {
                    _serviceRunner.Prompt("وقتت تموم شد", RetryMode.NoRetry, MessageType.Info).onClose += () => { onDone(); };
                    return true;
                }

                var messageBoxTask = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);

                messageBoxTask.onRetry += () =>
                {
                    if (serviceResponse.isInternetNotReachable)
                        SubmitAnswers(onDone);
                    else
                        _applicationService.Restart();
                };

                messageBoxTask.onQuit += () => { _applicationService.Quit(); };

                return true;
            };
        }

        /// <summary>
        /// Refreshes the game from the server and redraws on success; onDone may be null, as in the
        /// time-up path of LoadQuestions. Unlike the other calls, Retry here always calls again,
        /// whatever the cause.
        /// </summary>
        private void UpdateGame(Action onDone)
        {
            ServiceResponse<Game> serviceResponse = null;

            var gameUpdater = _serviceRunner.Run(
                _gameHelperService.UpdateGame(game, response => { serviceResponse = response; }),
                false, AsyncTaskPriority.High);

            gameUpdater.onFinish = () =>
            {
                if (serviceResponse.isHandled) return true;

                if (serviceResponse.isSucceeded)
                {
                    UpdateUI();

                    onDone?.Invoke();

                    return true;
                }

                var messageBoxTask = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);

                messageBoxTask.onRetry += () => { UpdateGame(onDone); };

                messageBoxTask.onQuit += () => { _applicationService.Quit(); };

                return true;
            };
        }

        /// <summary>
        /// Redraws one round's row from both players' turns. The competitor id, either turn and
        /// therefore the answer lists may be missing, in which case the bool arrays are empty. A
        /// past round or a finished game shows both sides' results, and a finished game also sets
        /// the result mode and may show the reward. The latest round of a running game depends on
        /// who starts it: the user's own finished or unfinished turn, or the competitor's
        /// unfinished turn, picks the button mode and the two turn states. If none of those cases
        /// match, both states stay null.
        /// </summary>
        private void UpdateListViewWithRound(GameRound round)
        {
            var currentUserId = _accountService.userId;
            var competitorUserId = game.GetCompetitor(currentUserId)?.id;

            var userTurn = game.GetTurnByRound(round, currentUserId);
            var competitorTurn = competitorUserId.HasValue
                ? game.GetTurnByRound(round, competitorUserId.Value)
                : null;

            var userGameAnswers = userTurn?.GetSortedAnswers();
            var competitorGameAnswers = competitorTurn?.GetSortedAnswers();

            var selectedCategory = round.GetSelectedCategory();
            // Rounds are compared by round number with the latest round to tell the round in
            // progress from past ones.
            var isLastRound = game.GetLatestRound().roundNumber == round.roundNumber;

            var isGameCompleted = game.state != GameState.Playing;

            var userRightAnswers = userGameAnswers == null
                ? new bool[0]
                : userGameAnswers.Select(gameAnswer => gameAnswer.rightAnswered).ToArray();

            var competitorRightAnswers = competitorGameAnswers == null
                ? new bool[0]
                : competitorGameAnswers.Select(gameAnswer => gameAnswer.rightAnswered).ToArray();

            // leftUser true selects the current user's answers and false the competitor's;
            // circleIndex becomes the question index.
            Action<bool, int> onCircleClick = (leftUser, circleIndex) => { ShowQuestionInViewMode(round, circleIndex, leftUser ? currentUserId : competitorUserId.Value); };

            // If round is finished or game has ended, just show resulted answers
            if (!isLastRound || isGameCompleted)
            {
                roundListView.UpdateItemAt((int)round.roundNumber,
                    new AnswerResultTurnState(true, userRightAnswers, onCircleClick),
                    new AnswerResultTurnState(false, competitorRightAnswers, onCircleClick), selectedCategory);

                if (isGameCompleted)
                {
                    switch (game.GetResult(currentUserId).state)
                    {
                        case ResultState.Won:
                            statusButton.SetMode(StatusButton.Mode.Won, game);
                            break;
                        case ResultState.Lost:
                            statusButton.SetMode(StatusButton.Mode.Lost, game);
                            break;
                        case ResultState.Tied:
                            statusButton.SetMode(StatusButton.Mode.Tied, game);
                            break;
                    }

                    if (game.type == GameType.SilentModePch && !game.showedReward)
                    {
                        gameStatusUI.ShowRewardUI(_hasSubmittedAnswersAlready);
                        _hasSubmittedAnswersAlready = false;
                    }
                }

                return;
            }

            UserTurnState firstTurnState = null;
            UserTurnState secondTurnState = null;

            if (game.UserStartsRound(currentUserId, round.roundNumber))
            {
                if (userTurn.finished)
                {
                    statusButton.SetMode(StatusButton.Mode.CompetitorTurn, game);

                    firstTurnState = new AnswerResultTurnState(true, userRightAnswers, onCircleClick);
                    secondTurnState = new UserTurnState(false);
                }
                else
                {
                    statusButton.SetMode(StatusButton.Mode.Play, game);

                    firstTurnState = userRightAnswers.Length == 0
                        ? new UserTurnState(true)
                        : new AnswerResultTurnState(true, userRightAnswers, onCircleClick);
                }
            }
            else
            {
                if (userTurn != null)
                {
                    if (userTurn.finished)
                    {
                        Debug.LogError("Finally you used this fucking unused block. By the way it's not a bug 😁");

                        firstTurnState = new AnswerResultTurnState(true, userRightAnswers, onCircleClick);
                        secondTurnState = new AnswerResultTurnState(false, competitorRightAnswers, onCircleClick);
                    }
                    else
                    {
                        statusButton.SetMode(StatusButton.Mode.Play, game);

                        firstTurnState = userRightAnswers.Length == 0
                            ? new UserTurnState(true)
                            : new AnswerResultTurnState(true, userRightAnswers, onCircleClick);

                        // The competitor's side is covered while the user still has questions left
                        // to answer in this round.
                        secondTurnState = new CoverTurnState(false);
                    }
                }
                else if (!competitorTurn.finished)
                {
                    statusButton.SetMode(StatusButton.Mode.CompetitorTurn, game);

                    // The null results leave the user's side without answers while waiting for the
                    // competitor, who started the round and has not finished.
                    firstTurnState = new AnswerResultTurnState(true, null, onCircleClick);
                    secondTurnState = new UserTurnState(false);
                }
            }

            roundListView.UpdateItemAt((int)round.roundNumber, firstTurnState, secondTurnState, selectedCategory);
        }

        /// <summary>
        /// Refreshes the avatars, then rewrites every round's row, which also resets the status
        /// button's mode.
        /// </summary>
        private void UpdateUI()
        {
            gameStatusUI.UpdateAvatars();

            foreach (var round in game.rounds) UpdateListViewWithRound(round);
        }
    }
}
