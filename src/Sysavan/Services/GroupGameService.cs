/*
 * Wraps the group-game web API calls as Unity coroutines and converts each API response into a
 * service response for the caller's callback. Every public coroutine first checks internet
 * reachability; when it is unreachable, it reports that through the callback and ends without
 * calling the API. Game, history and group-state payloads come in a fixed first-group/second-group
 * layout, and this code turns them into a view relative to `_groupService.currentGroup`: current
 * versus opponent group, and teammate versus competitor rounds. One persisted
 * `GroupGameAnswerCache` record, loaded or created in the constructor, links the question flow
 * across calls. `StartGame` stores the question's unique key, `PlayGame` sends the cached
 * encrypted answer with that key and then resets the cache, and `GetCurrentGame` discards a stale
 * cache and recomputes `isLatestQuestionSeenButNotSubmitted`.
 */
using Sysavan.Domain.Enums;
using Sysavan.Core.Json;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models;
using Sysavan.Services.Models.GroupGames;
using Sysavan.Services.Models.GroupGames.Users;
using Sysavan.WebApi;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.GroupGames;
using Sysavan.Core.Securtiy;
using System.Collections;
using System.Linq;
using UnityEngine;
using Sysavan.DataAccess;
using Sysavan.Domain;

namespace Sysavan.Services
{
    /// <summary>
    /// Apart from its injected services, the only state this class keeps across calls is the answer
    /// cache and the `isLatestQuestionSeenButNotSubmitted` flag, so `StartGame`, `PlayGame`,
    /// `GetCurrentGame` and `ClearCache` all read and change the same record.
    /// </summary>
    public class GroupGameService : IGroupGameService
    {
        private readonly IAccountService _accountService;
        private readonly ICryptographyService _cryptographyService;
        private readonly IGroupGameApi _groupGameApi;
        private readonly IGroupService _groupService;
        private readonly InternetReachabilityChecker _internetReachabilityChecker;
        private readonly IJsonService _jsonService;
        private readonly IQuestionDeserializer _questionDeserializer;
        private readonly IRepository _repository;
        private readonly IServiceResponseHandler _serviceResponseHandler;
        /// <summary>
        /// The single repository-backed cache record. Changes to it are written back with
        /// `_repository.Update` so the pending answer, submitted flag and question key survive
        /// between sessions; the exception is the empty-answer fallback in `PlayGame`.
        /// </summary>
        private GroupGameAnswerCache _groupGameAnswerCache;
        /// <summary>
        /// Written only by `GetCurrentGame`, and only when the payload is not null, so it keeps its
        /// previous value after a failed or empty fetch.
        /// </summary>
        public bool isLatestQuestionSeenButNotSubmitted { get; private set; }

        public GroupGameService(IGroupGameApi groupGameApi, IServiceResponseHandler serviceResponseHandler, InternetReachabilityChecker internetReachabilityChecker, IJsonService jsonService, IGroupService groupService, ICryptographyService cryptographyService, IQuestionDeserializer questionDeserializer, IAccountService accountService, IRepository repository)
        {
            _groupGameApi = groupGameApi;
            _serviceResponseHandler = serviceResponseHandler;
            _internetReachabilityChecker = internetReachabilityChecker;
            _jsonService = jsonService;
            _groupService = groupService;
            _cryptographyService = cryptographyService;
            _questionDeserializer = questionDeserializer;
            _accountService = accountService;
            _repository = repository;

            // Only the first stored record is ever used. With zero records a new one is created
            // and inserted so that later `Update` calls have a stored row; with two or more, index
            // 0 is taken and the rest are left alone.
            var cache = _repository.GetAll<GroupGameAnswerCache>();
            if (cache.Count is 0)
            {
                _groupGameAnswerCache = new GroupGameAnswerCache();
                _repository.Insert(_groupGameAnswerCache);
            }
            else
                _groupGameAnswerCache = cache[0];
        }

        /// <summary>
        /// Resets the submitted flag, the cached answer and the question key, then persists the
        /// record. `isLatestQuestionSeenButNotSubmitted` is not recomputed here; it changes only on
        /// the next `GetCurrentGame`.
        /// </summary>
        public void ClearCache()
        {
            _groupGameAnswerCache.ClearAnswer();
            _groupGameAnswerCache.hasSubmitted = false;
            _groupGameAnswerCache.questionUniqueKey = string.Empty;
            _repository.Update(_groupGameAnswerCache);
        }

        public IEnumerator ConfirmStartGame(long roundId, System.Action<ServiceResponse> callback)
        {
            // Same guard as in every coroutine below: when offline, the callback runs immediately
            // with an unreachable-internet response and `yield break` ends the coroutine before
            // any request is made.
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            // Yielding the API coroutine makes this coroutine wait for the request. The raw API
            // response is passed through `_serviceResponseHandler` so callers only ever see
            // `ServiceResponse` objects.
            yield return _groupGameApi.ConfirmStartGame(roundId, apiResponse => callback(_serviceResponseHandler.Handle(apiResponse)));
        }

        /// <summary>
        /// Fetches the running game, maps it to the current group's point of view, and reconciles
        /// the local answer cache with the rounds the server reports.
        /// </summary>
        public IEnumerator GetCurrentGame(System.Action<ServiceResponse<GroupGameServiceOutput>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<GroupGameServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _groupGameApi.GetCurrentGame(apiResponse =>
            {
                GroupGameServiceOutput result = null;

                // With a null payload the result stays null and the cache is left as it is, but
                // the handler is still called so the caller receives the API's status.
                if (!(apiResponse.payload is null))
                {
                    var firstGroup = new GroupModel
                    {
                        badgeId = apiResponse.payload.firstGroupBadge,
                        displayName = apiResponse.payload.firstGroupTitle,
                        id = apiResponse.payload.firstGroupId,
                        totalPoints = apiResponse.payload.firstGroupPoints
                    };

                    var secondGroup = new GroupModel
                    {
                        badgeId = apiResponse.payload.secondGroupBadge,
                        displayName = apiResponse.payload.secondGroupTitle,
                        id = apiResponse.payload.secondGroupId,
                        totalPoints = apiResponse.payload.secondGroupPoints
                    };

                    result = new GroupGameServiceOutput
                    {
                        categories = _jsonService.Deserialize<Category[]>(apiResponse.payload.categoriesJson),
                        id = apiResponse.payload.id,
                        endDate = apiResponse.payload.endDate,
                        currentGroup = _groupService.currentGroup.id == firstGroup.id ? firstGroup : secondGroup,
                        groupGameRounds = apiResponse.payload.groupGameRounds.Select(round =>
                        {
                            UserRoundModel firstUserRound = null;
                            // A side of a round exists only when its user id has a value. The
                            // other fields of that side are read with `.Value`, so they must be
                            // present whenever the user id is, or `InvalidOperationException` is
                            // thrown.
                            if (round.firstUserId.HasValue)
                            {
                                firstUserRound = new UserRoundModel
                                {
                                    answeredCount = round.firstUserAnsweredCount.Value,
                                    userId = round.firstUserId.Value,
                                    starCount = round.firstUserStarCount.Value,
                                    finished = round.firstUserTurnFinished.Value
                                };
                            }

                            UserRoundModel secondUserRound = null;
                            if (round.secondUserId.HasValue)
                            {
                                secondUserRound = new UserRoundModel
                                {
                                    answeredCount = round.secondUserAnsweredCount.Value,
                                    userId = round.secondUserId.Value,
                                    starCount = round.secondUserStarCount.Value,
                                    finished = round.secondUserTurnFinished.Value
                                };
                            }

                            // The teammate/competitor assignment uses the same first-group id test
                            // as `currentGroup`. When our group is the first group, the first
                            // user's round is the teammate's; otherwise the two are swapped.
                            return new GroupGameRoundServiceModel
                            {
                                category = round.category,
                                competitorRound = _groupService.currentGroup.id == firstGroup.id ? secondUserRound : firstUserRound,
                                id = round.id,
                                index = round.index,
                                teammateRound = _groupService.currentGroup.id == firstGroup.id ? firstUserRound : secondUserRound
                            };
                        }).ToList(),
                        groupGameUsers = apiResponse.payload.groupGameUsers.Select(user => new UserModel
                        {
                            avatarPartIds = user.avatarPartIds,
                            displayName = user.displayName,
                            id = user.id,
                            level = user.level
                        }).ToList(),
                        opponentGroup = _groupService.currentGroup.id == firstGroup.id ? secondGroup : firstGroup,
                        startDate = apiResponse.payload.startDate
                    };

                    // The cache is checked only when it holds an answer or a question key. If no
                    // round has a teammate turn owned by the signed-in user that is still
                    // unfinished, the cached question cannot belong to an open turn, so the flag,
                    // key and answer are cleared and persisted.
                    if (_groupGameAnswerCache.HasAnswer() || !string.IsNullOrWhiteSpace(_groupGameAnswerCache.questionUniqueKey))
                    {
                        var isQuestionAnsweredButNotNew = result.groupGameRounds.Any(r => r.teammateRound?.userId == _accountService.userId && !r.teammateRound.finished);
                        if(!isQuestionAnsweredButNotNew)
                        {
                            _groupGameAnswerCache.hasSubmitted = false;
                            _groupGameAnswerCache.questionUniqueKey = string.Empty;
                            _groupGameAnswerCache.ClearAnswer();
                            _repository.Update(_groupGameAnswerCache);
                        }
                    }
                    // Evaluated after the possible reset above, so a cleared cache counts as not
                    // submitted. True means the user has an open turn and the latest question was
                    // received but its answer has not been sent; for example, an unfinished round
                    // of this user with `hasSubmitted=false` gives true.
                    isLatestQuestionSeenButNotSubmitted = result.groupGameRounds.Any(r => r.teammateRound?.userId == _accountService.userId && !r.teammateRound.finished && !_groupGameAnswerCache.hasSubmitted);
                }

                callback(_serviceResponseHandler.Handle(apiResponse, result));
            });
        }

        /// <summary>
        /// Lists finished games, each reduced to id, end date and the two groups seen from the
        /// current group's side.
        /// </summary>
        public IEnumerator GetGameHistories(System.Action<ServiceResponse<System.Collections.Generic.IEnumerable<GroupGameHistoryServiceOutput>>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<System.Collections.Generic.IEnumerable<GroupGameHistoryServiceOutput>>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _groupGameApi.GetGameHistories(apiResponse =>
            {
                System.Collections.Generic.IEnumerable<GroupGameHistoryServiceOutput> result = null;

                if (!(apiResponse.payload is null))
                {
                    // `Select` is not materialized here, so the projection, including the read of
                    // `_groupService.currentGroup`, runs each time the caller enumerates the
                    // result.
                    result = apiResponse.payload.Select(history =>
                    {
                        var firstGroup = new GroupModel
                        {
                            badgeId = history.firstGroupBadge,
                            displayName = history.firstGroupTitle,
                            id = history.firstGroupId,
                            totalPoints = history.firstGroupPoints
                        };

                        var secondGroup = new GroupModel
                        {
                            badgeId = history.secondGroupBadge,
                            displayName = history.secondGroupTitle,
                            id = history.secondGroupId,
                            totalPoints = history.secondGroupPoints
                        };

                        return new GroupGameHistoryServiceOutput
                        {
                            endDate = history.endDate,
                            id = history.id,
                            currentGroup = _groupService.currentGroup.id == firstGroup.id ? firstGroup : secondGroup,
                            opponentGroup = _groupService.currentGroup.id == firstGroup.id ? secondGroup : firstGroup
                        };
                    });
                }

                callback(_serviceResponseHandler.Handle(apiResponse, result));
            });
        }

        /// <summary>
        /// Maps one past game with the same group and round orientation as `GetCurrentGame`, but
        /// leaves the answer cache and the seen-but-not-submitted flag untouched.
        /// </summary>
        public IEnumerator GetGameHistory(long gameId, System.Action<ServiceResponse<GroupGameServiceOutput>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<GroupGameServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _groupGameApi.GetGameHistory(gameId, apiResponse =>
            {
                GroupGameServiceOutput result = null;

                if (!(apiResponse.payload is null))
                {
                    var firstGroup = new GroupModel
                    {
                        badgeId = apiResponse.payload.firstGroupBadge,
                        displayName = apiResponse.payload.firstGroupTitle,
                        id = apiResponse.payload.firstGroupId,
                        totalPoints = apiResponse.payload.firstGroupPoints
                    };

                    var secondGroup = new GroupModel
                    {
                        badgeId = apiResponse.payload.secondGroupBadge,
                        displayName = apiResponse.payload.secondGroupTitle,
                        id = apiResponse.payload.secondGroupId,
                        totalPoints = apiResponse.payload.secondGroupPoints
                    };

                    result = new GroupGameServiceOutput
                    {
                        categories = _jsonService.Deserialize<Category[]>(apiResponse.payload.categoriesJson),
                        id = apiResponse.payload.id,
                        endDate = apiResponse.payload.endDate,
                        currentGroup = _groupService.currentGroup.id == firstGroup.id ? firstGroup : secondGroup,
                        groupGameRounds = apiResponse.payload.groupGameRounds.Select(round =>
                        {
                            UserRoundModel firstUserRound = null;
                            if (round.firstUserId.HasValue)
                            {
                                firstUserRound = new UserRoundModel
                                {
                                    answeredCount = round.firstUserAnsweredCount.Value,
                                    userId = round.firstUserId.Value,
                                    starCount = round.firstUserStarCount.Value,
                                    finished = round.firstUserTurnFinished.Value
                                };
                            }

                            UserRoundModel secondUserRound = null;
                            if (round.secondUserId.HasValue)
                            {
                                secondUserRound = new UserRoundModel
                                {
                                    answeredCount = round.secondUserAnsweredCount.Value,
                                    userId = round.secondUserId.Value,
                                    starCount = round.secondUserStarCount.Value,
                                    finished = round.secondUserTurnFinished.Value
                                };
                            }

                            return new GroupGameRoundServiceModel
                            {
                                category = round.category,
                                competitorRound = _groupService.currentGroup.id == firstGroup.id ? secondUserRound : firstUserRound,
                                id = round.id,
                                index = round.index,
                                teammateRound = _groupService.currentGroup.id == firstGroup.id ? firstUserRound : secondUserRound
                            };
                        }).ToList(),
                        groupGameUsers = apiResponse.payload.groupGameUsers.Select(user => new UserModel
                        {
                            avatarPartIds = user.avatarPartIds,
                            displayName = user.displayName,
                            id = user.id,
                            level = user.level
                        }).ToList(),
                        opponentGroup = _groupService.currentGroup.id == firstGroup.id ? secondGroup : firstGroup,
                        startDate = apiResponse.payload.startDate
                    };
                }

                callback(_serviceResponseHandler.Handle(apiResponse, result));
            });
        }

        /// <summary>
        /// Builds the group's lobby state: reward and duration settings, ready states, members, and
        /// optionally the active game and the last finished game.
        /// </summary>
        public IEnumerator GetGroupState(System.Action<ServiceResponse<GroupStateServiceOutput>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<GroupStateServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _groupGameApi.GetGroupState(apiResponse =>
            {
                GroupStateServiceOutput result = null;

                if (!(apiResponse.payload is null))
                {
                    GroupModel firstGroup = null;
                    GroupModel secondGroup = null;

                    // The group models are built only when `activeGameDetails` is present. They
                    // are dereferenced only inside the matching conditional below, so a missing
                    // active game leaves them null without being read.
                    if (!(apiResponse.payload.activeGameDetails is null))
                    {
                        firstGroup = new GroupModel
                        {
                            badgeId = apiResponse.payload.activeGameDetails.firstGroupBadge,
                            displayName = apiResponse.payload.activeGameDetails.firstGroupTitle,
                            id = apiResponse.payload.activeGameDetails.firstGroupId,
                            totalPoints = apiResponse.payload.activeGameDetails.firstGroupPoints
                        };

                        secondGroup = new GroupModel
                        {
                            badgeId = apiResponse.payload.activeGameDetails.secondGroupBadge,
                            displayName = apiResponse.payload.activeGameDetails.secondGroupTitle,
                            id = apiResponse.payload.activeGameDetails.secondGroupId,
                            totalPoints = apiResponse.payload.activeGameDetails.secondGroupPoints
                        };
                    }

                    GroupModel lastFinishedGameFirstGroup = null;
                    GroupModel lastFinishedGameSecondGroup = null;

                    // The last-finished-game groups follow the same rule: built and read only when
                    // `lastFinishedGame` is not null.
                    if (!(apiResponse.payload.lastFinishedGame is null))
                    {
                        lastFinishedGameFirstGroup = new GroupModel
                        {
                            badgeId = apiResponse.payload.lastFinishedGame.firstGroupBadge,
                            displayName = apiResponse.payload.lastFinishedGame.firstGroupTitle,
                            id = apiResponse.payload.lastFinishedGame.firstGroupId,
                            totalPoints = apiResponse.payload.lastFinishedGame.firstGroupPoints
                        };

                        lastFinishedGameSecondGroup = new GroupModel
                        {
                            badgeId = apiResponse.payload.lastFinishedGame.secondGroupBadge,
                            displayName = apiResponse.payload.lastFinishedGame.secondGroupTitle,
                            id = apiResponse.payload.lastFinishedGame.secondGroupId,
                            totalPoints = apiResponse.payload.lastFinishedGame.secondGroupPoints
                        };
                    }

                    result = new GroupStateServiceOutput
                    {
                        activeGameDetails = apiResponse.payload.activeGameDetails is null ? null : new ActiveGameDetailsServiceModel
                        {
                            startDate = apiResponse.payload.activeGameDetails.startDate,
                            currentGroup = _groupService.currentGroup.id == firstGroup.id ? firstGroup : secondGroup,
                            opponents = apiResponse.payload.activeGameDetails.opponents.Select(user => new ActiveGameUserModel
                            {
                                avatarPartIds = user.avatarPartIds,
                                displayName = user.displayName,
                                id = user.id,
                                level = user.level,
                                playedTime = user.playedTime
                            }).ToArray(),
                            opponentGroup = _groupService.currentGroup.id == firstGroup.id ? secondGroup : firstGroup,
                            users = apiResponse.payload.activeGameDetails.users.Select(user => new ActiveGameUserModel
                            {
                                avatarPartIds = user.avatarPartIds,
                                displayName = user.displayName,
                                id = user.id,
                                level = user.level,
                                playedTime = user.playedTime
                            }).ToArray()
                        },
                        coinRewardForLosing = apiResponse.payload.coinRewardForLosing,
                        coinRewardForTying = apiResponse.payload.coinRewardForTying,
                        coinRewardForWinning = apiResponse.payload.coinRewardForWinning,
                        gameDurationHours = apiResponse.payload.gameDurationHours,
                        participantNumbers = apiResponse.payload.participantNumbers,
                        startGameCoins = apiResponse.payload.startGameCoins,
                        state = apiResponse.payload.state,
                        lastFinishedGame = apiResponse.payload.lastFinishedGame is null ? null : new GroupGameHistoryServiceOutput
                        {
                            id = apiResponse.payload.lastFinishedGame.id,
                            endDate = apiResponse.payload.lastFinishedGame.endDate,
                            currentGroup = _groupService.currentGroup.id == lastFinishedGameFirstGroup.id ? lastFinishedGameFirstGroup : lastFinishedGameSecondGroup,
                            opponentGroup = _groupService.currentGroup.id == lastFinishedGameFirstGroup.id ? lastFinishedGameSecondGroup : lastFinishedGameFirstGroup
                        },
                        userReadyState = apiResponse.payload.userReadyState,
                        users = apiResponse.payload.users is null ? null : apiResponse.payload.users.Select(user => new GroupStateUserModel
                        {
                            avatarPartIds = user.avatarPartIds,
                            displayName = user.displayName,
                            id = user.id,
                            level = user.level,
                            readyForGroupGame = user.readyForGroupGame,
                            role = user.role,
                            score = user.score
                        }).ToArray()
                    };
                }

                callback(_serviceResponseHandler.Handle(apiResponse, result));
            });
        }

        /// <summary>
        /// Gets one user's turn in a round: the recorded answers come from JSON, and the questions
        /// are decoded by the question deserializer for the given category, which the caller must
        /// supply because it is not part of the API request.
        /// </summary>
        public IEnumerator GetTurnDetails(long roundId, long userId, Category category, System.Action<ServiceResponse<TurnDetailsServiceOutput>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<TurnDetailsServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _groupGameApi.GetTurnDetails(roundId, userId, apiResponse =>
            {
                TurnDetailsServiceOutput result = null;
                if (!(apiResponse.payload is null))
                    result = new TurnDetailsServiceOutput
                    {
                        answers = _jsonService.Deserialize<GroupGameAnswer[]>(apiResponse.payload.answersJson),
                        questions = _questionDeserializer.DeserializeAll(apiResponse.payload.gamesJson, category)
                    };

                callback(_serviceResponseHandler.Handle(apiResponse, result));
            });
        }

        /// <summary>
        /// Sends the answer to the current question and receives the next question, or the end of
        /// the turn, in one request. Which answer is sent depends on the argument and on what is
        /// already cached.
        /// </summary>
        public IEnumerator PlayGame(long roundId, Category category, GroupGameAnswer answer, System.Action<ServiceResponse<PlayGameServiceOutput>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<PlayGameServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }

            // A new answer is serialized, encrypted with Unity's
            // `SystemInfo.deviceUniqueIdentifier`, marked as submitted and persisted before the
            // request. If the request fails, the cached answer can be sent again by a later call
            // with a null answer.
            if (!(answer is null))
            {
                _groupGameAnswerCache.hasSubmitted = true;
                _groupGameAnswerCache.encryptedAnswerJson = _cryptographyService.Encrypt(_jsonService.Serialize(answer), SystemInfo.deviceUniqueIdentifier);
                _repository.Update(_groupGameAnswerCache);
            }
            else
            {
                // With no answer given and none cached, an empty `GroupGameAnswer` is encrypted
                // and sent; this path does not set the submitted flag and does not persist the
                // record. With a cached answer, that stored answer is resent and marked as
                // submitted.
                if (!_groupGameAnswerCache.HasAnswer())
                    _groupGameAnswerCache.encryptedAnswerJson = _cryptographyService.Encrypt(_jsonService.Serialize(new GroupGameAnswer()), SystemInfo.deviceUniqueIdentifier);
                else
                {
                    _groupGameAnswerCache.hasSubmitted = true;
                    _repository.Update(_groupGameAnswerCache);
                }
            }

            // Sends the cached encrypted answer together with the question key stored by
            // `StartGame` or by the previous successful `PlayGame`.
            yield return _groupGameApi.PlayGame(_groupGameAnswerCache.encryptedAnswerJson, roundId, _groupGameAnswerCache.questionUniqueKey, apiResponse =>
            {
                PlayGameServiceOutput result = null;

                if (!(apiResponse.payload is null))
                {
                    result = new PlayGameServiceOutput
                    {
                        question = apiResponse.payload.finished ? null : _questionDeserializer.Deserialize(_cryptographyService.Decrypt(apiResponse.payload.encryptedGameJson, SystemInfo.deviceUniqueIdentifier), category),
                        finished = apiResponse.payload.finished
                    };

                    // The cache is reset only when there is a payload and the call succeeded. The
                    // new unique key is kept for the next `PlayGame`, or emptied when the turn is
                    // finished. After a failure the cached answer and submitted flag remain so the
                    // answer can be resent.
                    if (apiResponse.isSucceeded)
                    {
                        _groupGameAnswerCache.hasSubmitted = false;
                        _groupGameAnswerCache.ClearAnswer();
                        _groupGameAnswerCache.questionUniqueKey = result.finished ? string.Empty : apiResponse.payload.uniqueKey;
                        _repository.Update(_groupGameAnswerCache);
                    }
                }

                callback(_serviceResponseHandler.Handle(apiResponse, result));
            });
        }

        /// <summary>
        /// Sends the user's ready flag for the group game; the caller gets only the handled status,
        /// with no payload.
        /// </summary>
        public IEnumerator SetReadyState(bool isReady, System.Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _groupGameApi.SetReadyState(isReady, apiResponse => callback(_serviceResponseHandler.Handle(apiResponse)));
        }

        /// <summary>
        /// Starts a turn in the given category and returns the first question and the round id to
        /// pass to `PlayGame`.
        /// </summary>
        public IEnumerator StartGame(Category category, System.Action<ServiceResponse<StartGameServiceOutput>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<StartGameServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _groupGameApi.StartGame(category, apiResponse =>
            {
                StartGameServiceOutput result = null;

                if (!(apiResponse.payload is null))
                {
                    result = new StartGameServiceOutput
                    {
                        question = _questionDeserializer.Deserialize(_cryptographyService.Decrypt(apiResponse.payload.encryptedGameJson, SystemInfo.deviceUniqueIdentifier), category),
                        roundId = apiResponse.payload.roundId
                    };

                    // Whenever a payload arrives, whether or not the call was marked as succeeded,
                    // the cache is pointed at the new question key and any earlier answer and
                    // submitted flag are discarded, so `PlayGame` answers this question.
                    _groupGameAnswerCache.hasSubmitted = false;
                    _groupGameAnswerCache.questionUniqueKey = apiResponse.payload.uniqueKey;
                    _groupGameAnswerCache.ClearAnswer();
                    _repository.Update(_groupGameAnswerCache);
                }

                callback(_serviceResponseHandler.Handle(apiResponse, result));
            });
        }

        /// <summary>
        /// Begins matchmaking for the listed user ids, which are passed to the API unchanged; only
        /// the handled status is returned.
        /// </summary>
        public IEnumerator StartSearching(long[] userIds, System.Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _groupGameApi.StartSearching(userIds, apiResponse => callback(_serviceResponseHandler.Handle(apiResponse)));
        }

        /// <summary>
        /// Stops matchmaking; like `StartSearching` it reports only the handled status and leaves
        /// the answer cache untouched.
        /// </summary>
        public IEnumerator StopSearching(System.Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _groupGameApi.StopSearching(apiResponse => callback(_serviceResponseHandler.Handle(apiResponse)));
        }
    }
}
