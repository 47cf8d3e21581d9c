/*
 * Keeps the player's games in sync between a remote game service, a local repository and an
 * in-memory list, and tracks the account resources those games use. Most public coroutine methods
 * work the same way: they call `_gameService` with a callback, pass a failed response straight
 * back, and on success map the output into a `Game` through the nested `Mapper`. They then persist
 * it, update `_games` and the cached account or startup data, and invoke the callback.
 * `LoadAllGames` must fill `_games` before the methods that read or append to it are used. A
 * turn's answers move through `StartAnswerLatestQuestion`, `EndAnswerLatestQuestion` and then
 * `SubmitLatestAnswers`. The nested `QuestionProvider` serves a round's questions from stored
 * strings, or downloads them first.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Startup.GameData;
using Sysavan.Domain.Enums;
using Sysavan.Domain.Games;
using Sysavan.Domain.Games.Questions;
using UnityEngine;
using Sysavan.Services.Models.Games;
using Sysavan.WebApi.Models.Startup;
using Sysavan.Core.Securtiy;
using Sysavan.Core.Json;
using Sysavan.DataAccess;

namespace Sysavan.Services
{
    /// <summary>
    /// Shared state is held in `_games` and `_gameChatClearDate`, plus the account and startup data
    /// reached through the injected services; every change to a `Game` is written to the repository
    /// alongside the in-memory change.
    /// </summary>
    public class GameHelperService : IGameHelperService
    {
        private readonly IAccountService _accountService;
        private readonly ICryptographyService _cryptographyService;
        private readonly IFriendHelperService _friendHelperService;
        private readonly IGameService _gameService;
        private readonly IJsonService _jsonService;
        private readonly IRepository _repository;
        private readonly IStartupService _startupService;

        /// <summary>
        /// A single repository record of per-game chat clear dates keyed by game id. It is null
        /// when none was stored at construction, and is created on the first `SetChatClearDate`.
        /// </summary>
        private GameChatClearDate _gameChatClearDate;
        /// <summary>
        /// Mirrors the `Game` rows in the repository. It is null until `LoadAllGames` runs and
        /// again after `DeleteAllGames`; the create, update and query methods dereference it
        /// directly.
        /// </summary>
        private List<Game> _games;

        /// <summary>
        /// Both helpers are given `this`, so they can reach the private services and fields of the
        /// owning instance.
        /// </summary>
        private Mapper _mapper;
        private QuestionProvider _questionProvider;

        /// <summary>
        /// Returns a new array on every read, so adding to or removing from it leaves `_games`
        /// unchanged, though the `Game` objects are shared. It is null whenever `_games` is null.
        /// </summary>
        public Game[] games => _games?.ToArray();

        
        /// <summary>
        /// Reads and writes straight through to the cached account data, so decrementing it changes
        /// the account data itself.
        /// </summary>
        public int numberOfFriendlyGamesLeftPerDay
        {
            get => _accountService.data.friendlyGameCount;
            private set => _accountService.data.friendlyGameCount = value;
        }
        /// <summary>
        /// Raised by `CreateRankedMatch` after its callback has run, with the newly cached game.
        /// </summary>
        public event Action<Game> rankedMatchCreated;

        public GameHelperService(IGameService gameService, IRepository repository, IAccountService accountService, ICryptographyService cryptographyService,
            IJsonService jsonService, IStartupService startupService, IFriendHelperService friendHelperService, IQuestionDeserializer questionDeserializer)
        {
            _gameService = gameService;
            _repository = repository;
            _accountService = accountService;
            _cryptographyService = cryptographyService;
            _jsonService = jsonService;
            _startupService = startupService;
            _friendHelperService = friendHelperService;

            // `FirstOrDefault` means only the first stored clear-date record is used; with none
            // stored the field stays null.
            _questionProvider = new QuestionProvider(this, questionDeserializer);

            _mapper = new Mapper(this);
            _gameChatClearDate = _repository.GetAll<GameChatClearDate>().FirstOrDefault();
        }

        /// <summary>
        /// On success removes the pending request from `requesterId` from the cached startup data.
        /// On failure the list is left as it is. The callback receives the wrapped response either
        /// way.
        /// </summary>
        public IEnumerator BlockFriendlyMatch(long requesterId, Action<ServiceResponse> callback)
        {
            return _gameService.BlockFriendlyMatch(requesterId, response =>
            {
                if (!response.isSucceeded)
                {
                    callback(new ServiceResponse(response));
                }
                else
                {
                    // `FindIndex` returns the first match only, so at most one request entry for
                    // this requester is removed.
                    var index = _startupService.gameData.friendlyGameRequests.FindIndex(match => match.userId == requesterId);
                    _startupService.gameData.friendlyGameRequests.RemoveAt(index);

                    callback(new ServiceResponse(response));
                }
            });
        }

        /// <summary>
        /// The turn is looked up when this method is called, not when the coroutine runs. On
        /// success the round's categories are replaced by the server's list, the game is persisted,
        /// and the configured change-categories cost is taken from the cached coin balance.
        /// </summary>
        public IEnumerator ChangeCategories(Game game, GameRound round, Action<ServiceResponse<Category[]>> callback)
        {
            var turn = game.GetTurnByRound(round, GetUserId());

            return _gameService.ChangeCategories(game.id, turn.id, response =>
            {
                if (!response.isSucceeded)
                {
                    callback(new ServiceResponse<Category[]>(response, null));
                }
                else
                {
                    round.categories = response.output;
                    _repository.Update(game);

                    _accountService.data.coins -= _startupService.gameData.settings.changeCategoriesCoins;

                    callback(new ServiceResponse<Category[]>(response, response.output));
                }
            });
        }

        /// <summary>
        /// Removes every cached game from both the repository and memory. It then empties the chat
        /// clear-date record but keeps it, so later `SetChatClearDate` calls update it instead of
        /// inserting a new one.
        /// </summary>
        public void ClearCache()
        {
            DeleteAllGames();

            if (_gameChatClearDate != null)
            {
                _gameChatClearDate.RemoveAll();
                _repository.Update(_gameChatClearDate);
            }
        }

        /// <summary>
        /// Charges only the cached coin balance, and only when it covers the cost. For example, 10
        /// coins against a cost of 15 returns false and charges nothing; 15 coins against 15
        /// returns true and leaves 0.
        /// </summary>
        public bool ConsumeExtraTimeHelp()
        {
            var cost = _accountService.GetExtraTimeHelpCost();

            if (_accountService.data.coins < cost)
            {
                return false;
            }

            _accountService.data.coins -= cost;
            return true;
        }

        /// <summary>
        /// Same rule as `ConsumeExtraTimeHelp`, using the hint cost: the call returns false, and
        /// nothing is charged, whenever coins are below the cost.
        /// </summary>
        public bool ConsumeHintHelp()
        {
            var cost = _accountService.GetHintHelpCost();

            if (_accountService.data.coins < cost)
            {
                return false;
            }

            _accountService.data.coins -= cost;
            return true;
        }

        /// <summary>
        /// On success a new `Game` is built from the server output, inserted into the repository
        /// and appended to `_games`. The accepted request is then removed from the cached request
        /// list before the callback runs.
        /// </summary>
        public IEnumerator CreateFriendlyMatch(long requesterId, Action<ServiceResponse<Game>> callback)
        {
            return _gameService.NewFriendlyMatch(requesterId, response =>
            {
                if (!response.isSucceeded)
                {
                    callback(new ServiceResponse<Game>(response, null));
                }
                else
                {
                    var game = new Game();
                    _mapper.FromFriendlyMatch(game, response.output, requesterId);
                    _repository.Insert(game);
                    _games.Add(game);

                    var index = _startupService.gameData.friendlyGameRequests.FindIndex(match => match.userId == requesterId);
                    _startupService.gameData.friendlyGameRequests.RemoveAt(index);

                    callback(new ServiceResponse<Game>(response, game));
                }
            });
        }

        /// <summary>
        /// On success the new game is cached and persisted, and then the entry cost is charged
        /// locally by match type. `ByCoin` subtracts the configured ranked-match coins, `ByEnergy`
        /// subtracts one energy, and any other value charges nothing. The first-game flag is then
        /// set.
        /// </summary>
        public IEnumerator CreateRankedMatch(RankedMatchType type, Action<ServiceResponse<Game>> callback)
        {
            return _gameService.NewRankedMatch(type, response =>
            {
                if (!response.isSucceeded)
                {
                    callback(new ServiceResponse<Game>(response, null));
                }
                else
                {
                    var game = new Game();
                    _mapper.FromRankedMatch(game, response.output);
                    _repository.Insert(game);
                    _games.Add(game);

                    switch (type)
                    {
                        case RankedMatchType.ByCoin:
                            _accountService.data.coins -= _startupService.gameData.settings.rankedMatchCoins;
                            break;

                        case RankedMatchType.ByEnergy:
                            _accountService.data.energies--;
                            break;
                    }

                    if (!_accountService.data.isFirstGamePlayed)
                    {
                        _accountService.data.isFirstGamePlayed = true;
                    }

                    // The callback runs before `rankedMatchCreated`, so the caller sees the game
                    // before event subscribers do.
                    callback(new ServiceResponse<Game>(response, game));
                    rankedMatchCreated?.Invoke(game);
                }
            });
        }

        /// <summary>
        /// Afterwards `games` returns null and the `_games` readers fail until `LoadAllGames` runs
        /// again.
        /// </summary>
        public void DeleteAllGames()
        {
            _repository.DeleteAll<Game>();
            _games = null;
        }

        /// <summary>
        /// The game's chat clear-date entry is removed even when the game itself is not cached.
        /// `SingleOrDefault` throws if two cached games share the id.
        /// </summary>
        public void DeleteGame(long id)
        {
            var game = games.SingleOrDefault(g => g.id == id);

            if (_gameChatClearDate != null)
            {
                _gameChatClearDate.Remove(id);
                _repository.Update(_gameChatClearDate);
            }

            if (game == null)
            {
                return;
            }

            _repository.Delete(game);
            _games.Remove(game);
        }

        /// <summary>
        /// Completes the most recent answer opened by `StartAnswerLatestQuestion` for the current
        /// user's turn in the latest round. That answer must exist, have an id and not yet be
        /// answered. A 4th answer is rejected by the length check, so the 3rd can still be
        /// completed. The end time, result and serialized answer are written, then the game is
        /// saved.
        /// </summary>
        public void EndAnswerLatestQuestion(Game game, bool rightAnswered, string serializedAnswer)
        {
            var latestRound = game.GetLatestRound();
            if (latestRound == null)
            {
                throw new InvalidOperationException("There's no latest round in the game");
            }

            var turn = game.GetTurnByRound(latestRound, GetUserId());
            if (turn == null)
            {
                throw new InvalidOperationException("There's no turn for the selected round in the game");
            }

            var answers = turn.GetSortedAnswers();
            if (answers.Length > 3)
            {
                throw new IndexOutOfRangeException("There's no question left to answer");
            }

            if (answers.Length == 0)
            {
                throw new InvalidOperationException("You can't finish a question unless you start it first");
            }

            // `GetSortedAnswers` is indexed from its end, so the last entry in its order is the
            // one finished. After two starts this is the second answer.
            var latestAnswer = answers[answers.Length - 1];
            if (string.IsNullOrWhiteSpace(latestAnswer.id))
            {
                throw new InvalidOperationException("You can't finish a question unless you start it first");
            }

            if (latestAnswer.IsAnswered())
            {
                throw new InvalidOperationException("You can't answer more than once");
            }

            latestAnswer.endDate = ServerTime.now;
            latestAnswer.rightAnswered = rightAnswered;
            latestAnswer.serializedAnswer = serializedAnswer;

            _repository.Update(game);
        }

        /// <summary>
        /// Returns null when no clear-date record exists; otherwise it returns whatever the record
        /// holds for the id.
        /// </summary>
        public DateTime? GetChatClearDate(long gameId)
        {
            return _gameChatClearDate?.GetDateTime(gameId);
        }

        /// <summary>
        /// Fetches the game from the server and merges it through `UpdateCache`, so the callback
        /// gets the cached instance, not a fresh copy.
        /// </summary>
        public IEnumerator GetGame(long gameId, Action<ServiceResponse<Game>> callback)
        {
            return _gameService.GetGame(gameId, response =>
            {
                if (!response.isSucceeded)
                {
                    callback(new ServiceResponse<Game>(response, null));
                }
                else
                {
                    var game = UpdateCache(response.output);

                    callback(new ServiceResponse<Game>(response, game));
                }
            });
        }

        /// <summary>
        /// Uses the turn's answer count as an index into the round's questions. Because
        /// `StartAnswerLatestQuestion` adds an answer, a question counts as used once started. For
        /// example, with 1 answer it returns the second question, and with 3 it returns null.
        /// </summary>
        public Question GetLatestUnansweredQuestion(Game game)
        {
            var round = game.GetLatestRound();
            var answerCount = game.GetTurnByRound(round, GetUserId()).answers.Count;

            if (answerCount == 3)
            {
                return null;
            }

            return round.GetQuestions()[answerCount];
        }

        /// <summary>
        /// Only games whose cached state is `Playing` are returned.
        /// </summary>
        public Game[] GetPlayingGames()
        {
            return _games.Where(game => game.state == GameState.Playing).ToArray();
        }

        /// <summary>
        /// Looks at games in the startup data that are still `Playing` and have no entry in
        /// `gameModifiedDates`. For each, it finds the current user's latest unfinished round. If
        /// the server reports that round's questions as seen, the cached turn gets three ended,
        /// wrong answers. That fills the turn, so `GetLatestUnansweredQuestion` returns null and
        /// `SubmitLatestAnswers` passes its count check.
        /// </summary>
        public void InvalidateIfQuestionsMarkedAsSeen(GameModifiedDate[] gameModifiedDates)
        {
            var expiredGames = _startupService.gameData.games.Where(g => g.gameState == GameState.Playing  // Current game is still playing
                && !gameModifiedDates.Any(gd => gd.gameId == g.id)).ToList();                               // No modified date reported for this game

            foreach(var newGame in expiredGames)
            {
                // Sorting by round number, highest first, picks the latest unfinished round; with
                // none, the null check below is false and the game is skipped.
                var userGameRoundModel = newGame.userGameRounds.Where(r => !r.finished && r.userId == GetUserId()).OrderByDescending(ugr => ugr.round).FirstOrDefault();
                if (userGameRoundModel?.markedQuestionsAsSeen == true)
                {
                    /// Game changed but seems questions marked as seen
                    /// Need to invalidate cached questions
                    var cachedGame = games.Single(g => g.id == newGame.id);

                    var latestRound = cachedGame.GetLatestRound();
                    var turn = cachedGame.GetTurnByRound(latestRound, _accountService.userId);

                    // Each placeholder answer starts and ends now, has a fresh id, is marked wrong
                    // and has no serialized answer.
                    var answers = new List<GameAnswer>();
                    answers.Add(new GameAnswer()
                    {
                        endDate = ServerTime.now,
                        id = Guid.NewGuid().ToString(),
                        index = TurnAnswerIndex.First,
                        rightAnswered = false,
                        startDate = ServerTime.now,
                    });

                    answers.Add(new GameAnswer()
                    {
                        endDate = ServerTime.now,
                        id = Guid.NewGuid().ToString(),
                        index = TurnAnswerIndex.Second,
                        rightAnswered = false,
                        startDate = ServerTime.now,
                    });

                    answers.Add(new GameAnswer()
                    {
                        endDate = ServerTime.now,
                        id = Guid.NewGuid().ToString(),
                        index = TurnAnswerIndex.Third,
                        rightAnswered = false,
                        startDate = ServerTime.now,
                    });

                    // The whole answer list is replaced, so any answers already recorded for this
                    // turn are discarded.
                    turn.answers = answers;

                    _repository.Update(cachedGame);
                }
            }
        }

        /// <summary>
        /// Replaces the in-memory list with the repository contents; call it before any method that
        /// reads or appends to `_games`.
        /// </summary>
        public void LoadAllGames()
        {
            _games = _repository.GetAll<Game>();
        }

        public IEnumerator LoadQuestions(Game game, GameRound round, Action<ServiceResponse<Question[]>> callback)
        {
            return _questionProvider.Provide(game, round, callback);
        }

        /// <summary>
        /// Same flow as `BlockFriendlyMatch`: only a successful response removes the requester's
        /// entry from the cached request list.
        /// </summary>
        public IEnumerator RejectFriendlyMatch(long requesterId, Action<ServiceResponse> callback)
        {
            return _gameService.RejectFriendlyMatch(requesterId, response =>
            {
                if (!response.isSucceeded)
                {
                    callback(new ServiceResponse(response));
                }
                else
                {
                    var index = _startupService.gameData.friendlyGameRequests.FindIndex(match => match.userId == requesterId);
                    _startupService.gameData.friendlyGameRequests.RemoveAt(index);

                    callback(new ServiceResponse(response));
                }
            });
        }

        /// <summary>
        /// On success the daily friendly-game allowance is decremented locally; no lower bound is
        /// applied here.
        /// </summary>
        public IEnumerator RequestFriendlyMatch(long friendId, Action<ServiceResponse> callback)
        {
            return _gameService.RequestFriendlyMatch(friendId, response =>
            {
                if (!response.isSucceeded)
                {
                    callback(new ServiceResponse(response));
                }
                else
                {
                    // Update cache
                    numberOfFriendlyGamesLeftPerDay--;

                    callback(new ServiceResponse(response));
                }
            });
        }

        public void Save(Game game)
        {
            _repository.Update(game);
        }

        /// <summary>
        /// The first call creates the record and inserts it; later calls add to the existing record
        /// and update it.
        /// </summary>
        public void SetChatClearDate(long gameId, DateTime dateTime)
        {
            if (_gameChatClearDate == null)
            {
                _gameChatClearDate = new GameChatClearDate();
                _gameChatClearDate.Add(gameId, dateTime);
                _repository.Insert(_gameChatClearDate);
            }
            else
            {
                _gameChatClearDate.Add(gameId, dateTime);
                _repository.Update(_gameChatClearDate);
            }
        }

        /// <summary>
        /// Opens a new answer in the current user's latest turn, with a fresh id and the current
        /// server time. Its index is one above the last sorted answer's index, or one above
        /// `Undefined` when there are none. For example, after an answer with index `First`, the
        /// new one gets `First + 1`. It throws once three answers exist.
        /// </summary>
        public void StartAnswerLatestQuestion(Game game)
        {
            var latestRound = game.GetLatestRound();
            if (latestRound == null)
            {
                throw new InvalidOperationException("There's no latest round in the game");
            }

            var turn = game.GetTurnByRound(latestRound, GetUserId());
            if (turn == null)
            {
                throw new InvalidOperationException("There's no turn for the selected round in the game");
            }

            var answers = turn.GetSortedAnswers();
            if (answers.Length > 2)
            {
                throw new IndexOutOfRangeException("Maximum number of answers per a turn is 3");
            }

            var index = (answers.Length == 0) ? TurnAnswerIndex.Undefined : answers[answers.Length - 1].index;
            var answer = new GameAnswer()
            {
                id = Guid.NewGuid().ToString(),
                index = index + 1,
                startDate = ServerTime.now,
            };

            turn.answers.Add(answer);
            _repository.Update(game);
        }

        /// <summary>
        /// Checks run and throw when this method is called, because it returns the service
        /// coroutine rather than yielding. At least three answers are needed. They are serialized
        /// to JSON, encrypted with the device's unique identifier, and sent with the game and turn
        /// ids.
        /// </summary>
        public IEnumerator SubmitLatestAnswers(Game game, Action<ServiceResponse> callback)
        {
            var latestRound = game.GetLatestRound();
            if (latestRound == null)
            {
                throw new InvalidOperationException("There's no latest round in the game");
            }

            var turn = game.GetTurnByRound(latestRound, GetUserId());
            if (turn == null)
            {
                throw new InvalidOperationException("There's no turn for the selected round in the game");
            }
            
            var answers = turn.GetSortedAnswers();
            if (answers.Length < 3)
            {
                throw new InvalidOperationException("You should sumbit 3 answers");
            }

            // Each answer's index is sent as `partDetailsRound`.
            var serviceAnswers = answers.Select(answer => new GameAnswerServiceOutput()
            {
                answerJson = answer.serializedAnswer,
                endDate = answer.endDate,
                id = answer.id,
                partDetailsRound = answer.index,
                rightAnswered = answer.rightAnswered,
                startDate = answer.startDate,
            }).ToArray();

            // The device unique identifier is also the key `QuestionProvider.Load` uses to decrypt
            // questions, so both depend on the same device.
            return _gameService.SetMatchResult(_cryptographyService.Encrypt(_jsonService.Serialize(serviceAnswers), UnityEngine.SystemInfo.deviceUniqueIdentifier),
                game.id, turn.id, response => 
            {
                if (!response.isSucceeded)
                {
                    callback(new ServiceResponse(response));
                }
                else
                {
                    // The turn is marked finished only on success; after a failure its answers
                    // stay as they are and can be sent again.
                    turn.finished = true;
                    _repository.Update(game);
                    callback(new ServiceResponse(response));
                }
            });
        }

        /// <summary>
        /// Looks up the cached game by id. If there is none, a new `Game` is mapped, inserted and
        /// appended. Otherwise the existing instance is remapped in place and updated, so
        /// references callers already hold see the new data. A warning is logged on every call.
        /// </summary>
        public Game UpdateCache(GameServiceModel gameModel)
        {
            Debug.LogWarning("UpdateCache");
            var game = _games.Find(g => g.id == gameModel.id);

            if (game == null)
            {
                game = new Game();
                _mapper.FromGameModel(game, gameModel);
                _repository.Insert(game);
                _games.Add(game);
            }
            else
            {
                _mapper.FromGameModel(game, gameModel);
                _repository.Update(game);
            }

            return game;
        }

        /// <summary>
        /// Maps the server copy onto the passed instance instead of the cached one, then reconciles
        /// `_games`. A missing id is appended. If a different object holds that id, its slot is
        /// replaced by the passed instance and a warning is logged; for example, a caller's copy of
        /// a game takes over from the list's own object.
        /// </summary>
        public IEnumerator UpdateGame(Game game, Action<ServiceResponse<Game>> callback)
        {
            return _gameService.GetGame(game.id, response =>
            {
                if (!response.isSucceeded)
                {
                    callback(new ServiceResponse<Game>(response, null));
                }
                else
                {
                    _mapper.FromGameModel(game, response.output);
                    _repository.Update(game);

                    var index = _games.FindIndex(g => g.id == game.id);
                    if (index < 0)
                    {
                        _games.Add(game);
                    }
                    else if (_games[index] != game)
                    {
                        _games[index] = game;
                        Debug.LogWarning("In-memory game is not synced!");
                    }

                    callback(new ServiceResponse<Game>(response, game));
                }
            });
        }

        /// <summary>
        /// The current account's user id, used to pick the local user's turn in every lookup.
        /// </summary>
        private long GetUserId()
        {
            return _accountService.userId;
        }

        /// <summary>
        /// Copies service outputs onto an existing `Game`, overwriting fields in place so the
        /// object identity held by `_games` and callers is kept.
        /// </summary>
        private class Mapper
        {
            private readonly GameHelperService _owner;

            public Mapper(GameHelperService owner)
            {
                _owner = owner;
            }
            
            /// <summary>
            /// The local user becomes the first user and the requester's data the second. The start
            /// date is the current server time, not a server value. One round and one turn, owned
            /// by the first user, are created; no questions are stored, so `QuestionProvider`
            /// downloads them later.
            /// </summary>
            public void FromFriendlyMatch(Game game, NewFriendlyMatchServiceOutput friendlyMatch, long requesterId)
            {
                game.difficulty = friendlyMatch.difficulty;
                game.firstUserTurn = friendlyMatch.firstUserTurn;
                game.id = friendlyMatch.gameId;
                game.modifiedDate = friendlyMatch.modifiedDate;
                game.startDate = ServerTime.now;
                game.turnStartedDate = friendlyMatch.turnStartedDate;
                game.type = GameType.Friendly;
                game.firstUser = new GameUser()
                {
                    avatarPartIds = _owner._accountService.data.avatarPartIds,
                    id = _owner._accountService.data.id,
                    displayName = _owner._accountService.data.displayName,
                    level = _owner._accountService.data.level,
                };

                game.secondUser = new GameUser()
                {
                    avatarPartIds = friendlyMatch.secondUser.avatarPartIds,
                    id = friendlyMatch.secondUser.id,
                    displayName = friendlyMatch.secondUser.displayName,
                    level = friendlyMatch.secondUser.level,
                };

                // The 4 and 6 are only initial list capacities; the lists still start with one
                // element.
                game.rounds = new List<GameRound>(4);
                game.rounds.Add(new GameRound()
                {
                    categories = friendlyMatch.categories,
                    roundNumber = friendlyMatch.gameRound,
                });

                game.turns = new List<GameTurn>(6);
                game.turns.Add(new GameTurn()
                {
                    id = friendlyMatch.gameRoundId,
                    roundNumber = friendlyMatch.gameRound,
                    userId = game.firstUser.id,
                });
            }

            /// <summary>
            /// Rebuilds users, rewards, rounds and turns as new objects, so any state kept on the
            /// old rounds or turns, such as loaded questions, is replaced. The selected category is
            /// set only when the server sends one. `firstUserTurn` is not touched, so an existing
            /// game keeps its previous value.
            /// </summary>
            public void FromGameModel(Game game, GameServiceModel gameServiceOutput)
            {
                game.difficulty = gameServiceOutput.difficulty;
                game.endDate = gameServiceOutput.endDate;
                game.firstUser = new GameUser()
                {
                    avatarPartIds = gameServiceOutput.firstUser.avatarPartIds,
                    displayName = gameServiceOutput.firstUser.displayName,
                    id = gameServiceOutput.firstUser.id,
                    level = gameServiceOutput.firstUser.level,
                    points = gameServiceOutput.firstUser.points,
                };

                game.firstUserReward = new GameReward()
                {
                    coinsReward = gameServiceOutput.firstUserGameResult.coinsReward,
                    experienceReward = gameServiceOutput.firstUserGameResult.experienceReward,
                    receivedScore = gameServiceOutput.firstUserGameResult.receivedScore,
                };

                game.id = gameServiceOutput.id;
                game.modifiedDate = gameServiceOutput.gameModifiedDate;
                // Rounds keep both the decrypted and the encrypted question strings;
                // `QuestionProvider.Load` prefers the decrypted one.
                game.rounds = gameServiceOutput.gameRounds.Select(round => 
                {
                    var result = new GameRound()
                    {
                        categories = round.categories,
                        decryptedQuestions = round.gameJson,
                        encryptedQuestions = round.encryptedGameJson,
                        roundNumber = round.round,
                    };

                    if (round.selectedCategory.HasValue)
                    {
                        result.SetSelectedCategory(round.selectedCategory.Value);
                    }

                    return result;
                }).ToList();

                game.secondUser = new GameUser()
                {
                    avatarPartIds = gameServiceOutput.secondUser.avatarPartIds,
                    displayName = gameServiceOutput.secondUser.displayName,
                    id = gameServiceOutput.secondUser.id,
                    level = gameServiceOutput.secondUser.level,
                    points = gameServiceOutput.secondUser.points,
                };

                game.secondUserReward = new GameReward()
                {
                    coinsReward = gameServiceOutput.secondUserGameResult.coinsReward,
                    experienceReward = gameServiceOutput.secondUserGameResult.experienceReward,
                    receivedScore = gameServiceOutput.secondUserGameResult.receivedScore,
                };

                game.startDate = gameServiceOutput.startDate;
                game.state = gameServiceOutput.gameState;
                // Each server round detail becomes a `GameAnswer`, and a missing `rightAnswered`
                // value is stored as false.
                game.turns = gameServiceOutput.userGameRounds.Select(userGameRound =>
                {
                    return new GameTurn()
                    {
                        answers = userGameRound.userGameRoundDetails.Select(roundDetail => new GameAnswer()
                        {
                            endDate = roundDetail.endDate,
                            id = roundDetail.id,
                            index = roundDetail.index,
                            rightAnswered = roundDetail.rightAnswered ?? false,
                            serializedAnswer = roundDetail.answerJson,
                            startDate = roundDetail.startDate,
                        }).ToList(),

                        createdDate = userGameRound.createdDate,
                        finished = userGameRound.finished,
                        id = userGameRound.id,
                        roundNumber = userGameRound.round,
                        userId = userGameRound.userId,
                    };
                }).ToList();

                game.turnStartedDate = gameServiceOutput.turnStartedDate;
                game.type = gameServiceOutput.gameType;
            }

            /// <summary>
            /// Only the modified date and the encrypted questions change; `Load` is then expected
            /// to decrypt and deserialize the new string.
            /// </summary>
            public void FromQuestions(Game game, GameRound round, MatchQuestionsServiceOutput questions)
            {
                game.modifiedDate = questions.gameModifiedDate;
                round.encryptedQuestions = questions.encryptedGamesJson;
            }

            /// <summary>
            /// The `starter` flag decides seating. As starter the local user is first and the
            /// second seat stays null. Otherwise the opponent from the output is first and the
            /// local user second. Either way the single turn belongs to the local user, and the
            /// encrypted questions arrive with the match.
            /// </summary>
            public void FromRankedMatch(Game game, NewRankedMatchServiceOutput rankedMatch)
            {
                game.difficulty = rankedMatch.difficulty;
                game.firstUserTurn = rankedMatch.firstUserTurn;
                game.id = rankedMatch.gameId;
                game.modifiedDate = rankedMatch.gameModifiedDate;
                game.startDate = ServerTime.now;
                game.turnStartedDate = rankedMatch.turnStartedDate;
                game.type = GameType.Ranked;

                var hostUser = new GameUser()
                {
                    avatarPartIds = _owner._accountService.data.avatarPartIds,
                    id = _owner._accountService.data.id,
                    displayName = _owner._accountService.data.displayName,
                    level = _owner._accountService.data.level,
                };

                if (rankedMatch.starter)
                {
                    game.firstUser = hostUser;
                    game.secondUser = null;
                }
                else
                {
                    game.firstUser = new GameUser()
                    {
                        avatarPartIds = rankedMatch.firstUser.avatarPartIds,
                        id = rankedMatch.firstUser.id,
                        displayName = rankedMatch.firstUser.displayName,
                        level = rankedMatch.firstUser.level,
                    };

                    game.secondUser = hostUser;
                }

                game.rounds = new List<GameRound>(4);
                game.rounds.Add(new GameRound()
                {
                    encryptedQuestions = rankedMatch.encryptedGamesJson,
                    categories = rankedMatch.categories,
                    roundNumber = rankedMatch.gameRound,
                });

                game.turns = new List<GameTurn>(6);
                game.turns.Add(new GameTurn()
                {
                    id = rankedMatch.gameRoundId,
                    roundNumber = rankedMatch.gameRound,
                    userId = hostUser.id,
                });
            }
        }
        /// <summary>
        /// Supplies a round's questions, deserializing stored strings when present and otherwise
        /// fetching them from the game service before deserializing.
        /// </summary>
        private class QuestionProvider
        {
            private readonly GameHelperService _owner;
            private readonly IQuestionDeserializer _questionDeserializer;

            public QuestionProvider(GameHelperService owner, IQuestionDeserializer questionDeserializer)
            {
                _owner = owner;
                _questionDeserializer = questionDeserializer;
            }

            /// <summary>
            /// As an iterator, nothing runs until the coroutine is advanced. With stored questions
            /// the callback fires on the first step. Otherwise the download enumerator is yielded
            /// for the caller's runner to execute.
            /// </summary>
            public IEnumerator Provide(Game game, GameRound gameRound, Action<ServiceResponse<Question[]>> callback)
            {
                if (Load(game, gameRound))
                {
                    callback(ServiceResponse<Question[]>.CreateSucceededResponse(gameRound.GetQuestions()));
                }
                else
                {
                    yield return Download(game, gameRound, callback);
                }
            }

            private Question[] Deserialize(string value, Category category)
            {
                return _questionDeserializer.DeserializeAll(value, category);
            }

            private IEnumerator Download(Game game, GameRound round, Action<ServiceResponse<Question[]>> callback)
            {
                // Needs the round's selected category; reading `Value` on a null category throws.
                // The turn id is taken from the current user's turn.
                return _owner._gameService.GetMatchQuestions(round.GetSelectedCategory().Value, game.id, game.GetTurnByRound(round, _owner.GetUserId()).id, response =>
                {
                    if (!response.isSucceeded)
                    {
                        callback(new ServiceResponse<Question[]>(response, null));
                    }
                    else
                    {
                        _owner._mapper.FromQuestions(game, round, response.output);
                        _owner._repository.Update(game);

                        if (Load(game, round))
                        {
                            callback(new ServiceResponse<Question[]>(response, round.GetQuestions()));
                        }
                        else
                        {
                            // Reached when, even after mapping, both question strings are empty;
                            // the exception is thrown from inside the service callback.
                            throw new Exception("Question serilization error");
                        }
                    }
                });
            }

            /// <summary>
            /// Returns false only when both stored strings are null or empty. Otherwise it uses the
            /// decrypted string, or decrypts the encrypted one with the device identifier, then
            /// deserializes for the selected category and stores the questions on the round. The
            /// decrypted text is not kept, so each load of an encrypted-only round decrypts again.
            /// </summary>
            private bool Load(Game game, GameRound round)
            {
                var isEncryptedQuestionsNullOrEmpty = string.IsNullOrEmpty(round.encryptedQuestions);
                var isDecryptedQuestionsNullOrEmpty = string.IsNullOrEmpty(round.decryptedQuestions);

                if (isEncryptedQuestionsNullOrEmpty && isDecryptedQuestionsNullOrEmpty)
                {
                    return false;
                }

                var serializedValue = isDecryptedQuestionsNullOrEmpty ?
                    _owner._cryptographyService.Decrypt(round.encryptedQuestions , SystemInfo.deviceUniqueIdentifier) :
                    round.decryptedQuestions;

                var questions = Deserialize(serializedValue, round.GetSelectedCategory().Value);
                round.SetQuestions(questions);

                return true;
            }
        }
    }
}
