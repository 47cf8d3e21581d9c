/*
 * Wraps each game-related web API call in an IEnumerator that first checks internet reachability
 * and then forwards to the matching IGameApi method. When the network is unreachable, the caller's
 * callback gets a response marked as unreachable straight away, and the enumerator ends without
 * calling the API. Otherwise the API enumerator is yielded. Its completion lambda either passes
 * the raw response to the response handler, or first copies the API payload into a service-layer
 * model and passes both. The three injected dependencies are the only state, and no method changes
 * them.
 */
using System.Collections;
using System.Linq;
using Sysavan.Domain.Enums;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Games;
using Sysavan.WebApi;
using Sysavan.WebApi.Models.Games;

namespace Sysavan.Services
{
    /// <summary>
    /// Every public method has the same shape: a reachability guard, an early callback followed by
    /// yield break, and then the yielded API enumerator with a converting lambda. Because these are
    /// iterator methods, none of a body runs until the returned enumerator is first advanced, not
    /// even the reachability check. A caller that never iterates the enumerator therefore never
    /// gets a callback.
    /// </summary>
    public class GameService : IGameService
    {
        /// <summary>
        /// Makes the actual network calls. The enumerator from each of its methods is yielded to
        /// whatever drives this service's enumerator, and each reports completion through the
        /// lambda passed as its last argument.
        /// </summary>
        private readonly IGameApi _gameApi;
        /// <summary>
        /// Turns a raw API response, with or without an already-mapped payload, into the
        /// ServiceResponse given to callers. Every completion path goes through it; the unreachable
        /// path builds its ServiceResponse directly instead.
        /// </summary>
        private readonly IServiceResponseHandler _serviceResponseHandler;
        /// <summary>
        /// Queried anew at the start of each method call, before any API call is made.
        /// </summary>
        private readonly InternetReachabilityChecker _internetReachabilityChecker;

        /// <summary>
        /// Stores the dependencies as given without null checks. A missing dependency therefore
        /// only shows up as a NullReferenceException when a method first uses it.
        /// </summary>
        public GameService(
            IGameApi gameApi,
            IServiceResponseHandler serviceResponseHandler,
            InternetReachabilityChecker internetReachabilityChecker
        )
        {
            _gameApi = gameApi;
            _serviceResponseHandler = serviceResponseHandler;
            _internetReachabilityChecker = internetReachabilityChecker;
        }

        /// <summary>
        /// Carries no result data: the callback receives only the handler's view of the API
        /// response. A null callback throws when it is invoked, either on the unreachable path or
        /// inside the completion lambda.
        /// </summary>
        public IEnumerator BlockFriendlyMatch(long requesterId, System.Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                // Runs synchronously during the first MoveNext. The yield break after it keeps the
                // API from being called, so on this path the callback fires exactly once.
                callback.Invoke(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            // The API enumerator is handed out rather than run here, so when the lambda fires
            // depends entirely on IGameApi and on whatever drives this enumerator.
            yield return _gameApi.BlockFriendlyMatch(
                requesterId,
                (apiResponse) => callback(_serviceResponseHandler.Handle(apiResponse))
            );
        }

        /// <summary>
        /// chatBlocked and gameId are forwarded unchanged and in that order. There is no local
        /// validation of either value.
        /// </summary>
        public IEnumerator BlockGameChat(bool chatBlocked, long gameId, System.Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback.Invoke(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _gameApi.BlockGameChat(
                chatBlocked,
                gameId,
                (apiResponse) => callback(_serviceResponseHandler.Handle(apiResponse))
            );
        }

        /// <summary>
        /// Unlike the other methods that return data, this one gives the handler the API payload
        /// object as it is instead of copying it into a service model. Since nothing is
        /// dereferenced, a null payload simply reaches the handler as null.
        /// </summary>
        public IEnumerator ChangeCategories(long gameId, string roundId, System.Action<ServiceResponse<Category[]>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback.Invoke(new ServiceResponse<Category[]>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _gameApi.ChangeCategories(
                gameId,
                roundId,
                (apiResponse) => callback(_serviceResponseHandler.Handle(apiResponse, apiResponse.payload))
            );
        }

        /// <summary>
        /// Converts the chat payload into GameChatServiceOutput, keeping the four block/report
        /// flags and the message list.
        /// </summary>
        public IEnumerator GetChat(long gameId, System.Action<ServiceResponse<GameChatServiceOutput>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback.Invoke(new ServiceResponse<GameChatServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _gameApi.GetGameChat(
                gameId,
                (apiResponse) =>
                {
                    // Stays null when the API sends no payload, so the handler still runs and the
                    // caller gets a response with null data instead of no callback.
                    GameChatServiceOutput gameChatServiceOutput = null;

                    if (apiResponse.payload != null)
                    {
                        // The flags are copied one-to-one, and each chat becomes a
                        // ChatMessageModel with message, userId and createdDate, in the API's
                        // order. A payload with three chats gives a List of three messages, and an
                        // empty chats array gives an empty list. The mapping expects chats to be
                        // non-null whenever payload is, because Enumerable.Select throws
                        // ArgumentNullException on a null source.
                        gameChatServiceOutput = new GameChatServiceOutput
                        {
                            blockedChat = apiResponse.payload.blockedChat,
                            otherUserBlockedChat = apiResponse.payload.otherUserBlockedChat,
                            otherUserReportedChat = apiResponse.payload.otherUserReportedChat,
                            reportedChat = apiResponse.payload.reportedChat,
                            messages = apiResponse.payload.chats.Select((apiChatModel) => new GameChatServiceOutput.ChatMessageModel
                            {
                                message = apiChatModel.message,
                                userId = apiChatModel.userId,
                                createdDate = apiChatModel.createdDate
                            }).ToList()
                        };
                    }

                    // Reached only if the mapping above completed. An exception thrown during
                    // mapping propagates out of the lambda before this line runs.
                    callback.Invoke(_serviceResponseHandler.Handle(apiResponse, gameChatServiceOutput));
                }
            );
        }

        /// <summary>
        /// Builds the full game snapshot: both user models, each user's game result, the round list
        /// and the per-user rounds with their answer details.
        /// </summary>
        public IEnumerator GetGame(long gameId, System.Action<ServiceResponse<Models.Startup.GameData.GameServiceModel>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback.Invoke(new ServiceResponse<Models.Startup.GameData.GameServiceModel>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _gameApi.GetGame(
                gameId,
                (apiResponse) => {
                    Models.Startup.GameData.GameServiceModel gameServiceModel = null;

                    // Only the payload itself is checked for null. Everything nested inside it is
                    // dereferenced directly.
                    if (apiResponse.payload != null)
                    {
                        // firstUser, secondUser, both game results, rounds, gameRounds and each
                        // round's gameRoundDetails must all be present whenever payload is. The
                        // names cross over here: payload.rounds becomes gameRounds,
                        // payload.gameRounds becomes userGameRounds, and the API's seen flag
                        // becomes markedQuestionsAsSeen. Each round keeps both encryptedGameJson
                        // and gameJson. For example, three rounds plus two user rounds with four
                        // details each give arrays of length three and two, and each user round
                        // holds four detail models.
                        gameServiceModel = new Models.Startup.GameData.GameServiceModel
                        {
                            difficulty = apiResponse.payload.difficulty,
                            endDate = apiResponse.payload.endDate,
                            firstUser = new Models.Startup.GameData.GameServiceModel.UserModel
                            {
                                avatarPartIds = apiResponse.payload.firstUser.avatarPartIds,
                                id = apiResponse.payload.firstUser.id,
                                displayName = apiResponse.payload.firstUser.displayName,
                                level = apiResponse.payload.firstUser.level,
                                points = apiResponse.payload.firstUser.points
                            },
                            firstUserGameResult = new Models.Startup.GameData.GameServiceModel.UserGameResultModel
                            {
                                coinsReward = apiResponse.payload.firstUserGameResult.coinsReward,
                                experienceReward = apiResponse.payload.firstUserGameResult.experienceReward,
                                receivedScore = apiResponse.payload.firstUserGameResult.receivedScore
                            },
                            gameModifiedDate = apiResponse.payload.gameModifiedDate,
                            gameRounds = apiResponse.payload.rounds.Select(
                                (gameRound) => new Models.Startup.GameData.GameServiceModel.GameRoundModel
                                {
                                    categories = gameRound.categories,
                                    encryptedGameJson = gameRound.encryptedGameJson,
                                    gameJson = gameRound.gameJson,
                                    round = gameRound.round,
                                    selectedCategory = gameRound.selectedCategory
                                }
                            ).ToArray(),
                            gameState = apiResponse.payload.gameState,
                            gameType = apiResponse.payload.gameType,
                            id = apiResponse.payload.id,
                            secondUser = new Models.Startup.GameData.GameServiceModel.UserModel
                            {
                                avatarPartIds = apiResponse.payload.secondUser.avatarPartIds,
                                id = apiResponse.payload.secondUser.id,
                                displayName = apiResponse.payload.secondUser.displayName,
                                level = apiResponse.payload.secondUser.level,
                                points = apiResponse.payload.secondUser.points
                            },
                            secondUserGameResult = new Models.Startup.GameData.GameServiceModel.UserGameResultModel
                            {
                                coinsReward = apiResponse.payload.secondUserGameResult.coinsReward,
                                experienceReward = apiResponse.payload.secondUserGameResult.experienceReward,
                                receivedScore = apiResponse.payload.secondUserGameResult.receivedScore
                            },
                            startDate = apiResponse.payload.startDate,
                            turnStartedDate = apiResponse.payload.turnStartedDate,
                            userGameRounds = apiResponse.payload.gameRounds.Select(
                                (userGameRound) => new Models.Startup.GameData.GameServiceModel.UserGameRoundModel
                                {
                                    finished = userGameRound.finished,
                                    id = userGameRound.id,
                                    round = userGameRound.round,
                                    userGameRoundDetails = userGameRound.gameRoundDetails.Select(
                                        (userGameRoundDetail) => new Models.Startup.GameData.GameServiceModel.UserGameRoundModel.UserGameRoundDetailModel
                                        {
                                            answerJson = userGameRoundDetail.answerJson,
                                            endDate = userGameRoundDetail.endDate,
                                            id = userGameRoundDetail.id,
                                            index = userGameRoundDetail.index,
                                            rightAnswered = userGameRoundDetail.rightAnswered,
                                            startDate = userGameRoundDetail.startDate
                                        }
                                    ).ToArray(),
                                    createdDate = userGameRound.createdDate,
                                    markedQuestionsAsSeen = userGameRound.seen,
                                    userId = userGameRound.userId
                                }
                            ).ToArray()
                        };
                    }

                    // Passes the mapped model, or null when there was no payload, together with
                    // the raw response, so the handler can judge success from the response and not
                    // from the model alone.
                    callback.Invoke(_serviceResponseHandler.Handle(apiResponse, gameServiceModel));
                }
            );
        }

        /// <summary>
        /// Only the callback is passed to the API, so nothing here decides which user's history is
        /// returned.
        /// </summary>
        public IEnumerator GetGamesHistory(System.Action<ServiceResponse<GameHistoryServiceOutput[]>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback.Invoke(new ServiceResponse<GameHistoryServiceOutput[]>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _gameApi.GetGamesHistory(
                (apiResponse) => {
                    // Null when there is no payload, mirroring the other mapping methods.
                    GameHistoryServiceOutput[] gameHistoryServiceOutput = null;

                    if (apiResponse.payload != null)
                    {
                        // Each history item maps one-to-one onto a GameHistoryServiceOutput in the
                        // same order. Five items give five outputs, and an empty array gives an
                        // empty, non-null array. Every item is dereferenced, so null entries are
                        // not expected.
                        gameHistoryServiceOutput = apiResponse.payload.Select(
                            (item) => new GameHistoryServiceOutput
                            {
                                coins = item.coins,
                                endDate = item.endDate,
                                experience = item.experience,
                                gameState = item.gameState,
                                gameType = item.gameType,
                                isGameStarter = item.isGameStarter,
                                otherUserAvatarPartIds = item.otherUserAvatarPartIds,
                                otherUserDisplayName = item.otherUserDisplayName,
                                otherUserLevel = item.otherUserLevel,
                                otherUserPoints = item.otherUserPoints,
                                score = item.score,
                                userPoints = item.userPoints,
                                otherUserId = item.otherUserId
                            }
                        ).ToArray();
                    }

                    callback.Invoke(_serviceResponseHandler.Handle(apiResponse, gameHistoryServiceOutput));
                }
            );
        }

        /// <summary>
        /// category, gameId and roundId are forwarded in that order.
        /// </summary>
        public IEnumerator GetMatchQuestions(Category category, long gameId, string roundId, System.Action<ServiceResponse<MatchQuestionsServiceOutput>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback.Invoke(new ServiceResponse<MatchQuestionsServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _gameApi.GetMatchQuestions(
                category,
                gameId,
                roundId,
                (apiResponse) => {
                    MatchQuestionsServiceOutput matchQuestionsServiceOutput = null;

                    if (apiResponse.payload != null)
                    {
                        // Only encryptedGamesJson and gameModifiedDate are kept. The questions
                        // stay in the encrypted form the API returned, and this service does not
                        // decode them.
                        matchQuestionsServiceOutput = new MatchQuestionsServiceOutput
                        {
                            encryptedGamesJson = apiResponse.payload.encryptedGamesJson,
                            gameModifiedDate = apiResponse.payload.gameModifiedDate,
                        };
                    }

                    callback.Invoke(_serviceResponseHandler.Handle(apiResponse, matchQuestionsServiceOutput));
                }
            );
        }

        /// <summary>
        /// gameTurnId is passed unchanged as the API's second argument, and only the handler's
        /// verdict comes back.
        /// </summary>
        public IEnumerator MarkQuestionsAsSeen(long gameId, string gameTurnId, System.Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback.Invoke(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _gameApi.MarkQuestionsAsSeen(
                gameId,
                gameTurnId,
                (apiResponse) => callback(_serviceResponseHandler.Handle(apiResponse))
            );
        }

        /// <summary>
        /// Maps the new match's opening state, including the opponent as secondUser, into
        /// NewFriendlyMatchServiceOutput.
        /// </summary>
        public IEnumerator NewFriendlyMatch(long requesterId, System.Action<ServiceResponse<NewFriendlyMatchServiceOutput>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback.Invoke(new ServiceResponse<NewFriendlyMatchServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _gameApi.NewFriendlyMatch(requesterId, (apiResponse) =>
            {
                NewFriendlyMatchServiceOutput newFriendlyMatchServiceOutput = null;

                if (apiResponse.payload != null)
                {
                    // secondUser is dereferenced without a null check, so the payload must include
                    // it. This differs from NewRankedMatch, which guards firstUser. Categories,
                    // difficulty, round and turn values are copied as they are.
                    newFriendlyMatchServiceOutput = new NewFriendlyMatchServiceOutput
                    {
                        categories = apiResponse.payload.categories,
                        difficulty = apiResponse.payload.difficulty,
                        firstUserTurn = apiResponse.payload.firstUserTurn,
                        gameId = apiResponse.payload.gameId,
                        modifiedDate = apiResponse.payload.modifiedDate,
                        gameRound = apiResponse.payload.gameRound,
                        secondUser = new NewFriendlyMatchServiceOutput.UserDetailsModel
                        {
                            avatarPartIds = apiResponse.payload.secondUser.avatarPartIds,
                            displayName = apiResponse.payload.secondUser.displayName,
                            id = apiResponse.payload.secondUser.id,
                            level = apiResponse.payload.secondUser.level
                        },
                        turnStartedDate = apiResponse.payload.turnStartedDate,
                        gameRoundId = apiResponse.payload.gameRoundId
                    };
                }

                callback.Invoke(_serviceResponseHandler.Handle(apiResponse, newFriendlyMatchServiceOutput));
            });
        }

        /// <summary>
        /// Starts a ranked match of the given type and maps the result into
        /// NewRankedMatchServiceOutput.
        /// </summary>
        public IEnumerator NewRankedMatch(RankedMatchType type, System.Action<ServiceResponse<NewRankedMatchServiceOutput>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback.Invoke(new ServiceResponse<NewRankedMatchServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _gameApi.NewRankedMatch(type, (apiResponse) =>
            {
                NewRankedMatchServiceOutput newRankedMatchServiceOutput = null;

                if (apiResponse.payload != null)
                {
                    // firstUser is the only nested object guarded against null. A payload without
                    // it gives a model whose firstUser is null instead of throwing. The encrypted
                    // questions and the starter flag are copied as they are.
                    newRankedMatchServiceOutput = new NewRankedMatchServiceOutput
                    {
                        categories = apiResponse.payload.categories,
                        difficulty = apiResponse.payload.difficulty,
                        encryptedGamesJson = apiResponse.payload.encryptedGamesJson,
                        firstUser = apiResponse.payload.firstUser == null ? null : new NewRankedMatchServiceOutput.UserDetailsModel
                        {
                            avatarPartIds = apiResponse.payload.firstUser.avatarPartIds,
                            displayName = apiResponse.payload.firstUser.displayName,
                            id = apiResponse.payload.firstUser.id,
                            level = apiResponse.payload.firstUser.level
                        },
                        firstUserTurn = apiResponse.payload.firstUserTurn,
                        gameId = apiResponse.payload.gameId,
                        gameModifiedDate = apiResponse.payload.gameModifiedDate,
                        gameRound = apiResponse.payload.gameRound,
                        starter = apiResponse.payload.starter,
                        turnStartedDate = apiResponse.payload.turnStartedDate,
                        gameRoundId = apiResponse.payload.gameRoundId
                    };
                }

                callback.Invoke(_serviceResponseHandler.Handle(apiResponse, newRankedMatchServiceOutput));
            });
        }

        /// <summary>
        /// Forwards requesterId and reports only the handler's verdict. There is no payload to map.
        /// </summary>
        public IEnumerator RejectFriendlyMatch(long requesterId, System.Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback.Invoke(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _gameApi.RejectFriendlyMatch(
                requesterId,
                (apiResponse) => callback(_serviceResponseHandler.Handle(apiResponse))
            );
        }

        /// <summary>
        /// Sends gameId only; the caller decides when reporting is allowed, because nothing is
        /// checked here.
        /// </summary>
        public IEnumerator ReportGameChat(long gameId, System.Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback.Invoke(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _gameApi.ReportGameChat(
                gameId,
                (apiResponse) => callback(_serviceResponseHandler.Handle(apiResponse))
            );
        }

        /// <summary>
        /// friendId is forwarded as it is, and the outcome comes back only as the handled response.
        /// </summary>
        public IEnumerator RequestFriendlyMatch(long friendId, System.Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback.Invoke(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _gameApi.RequestFriendlyMatch(
                friendId,
                (apiResponse) => callback(_serviceResponseHandler.Handle(apiResponse))
            );
        }

        /// <summary>
        /// message is forwarded unchanged, with no length or empty-string check here, ahead of
        /// gameId.
        /// </summary>
        public IEnumerator SendGameMessage(string message, long gameId, System.Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback.Invoke(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _gameApi.SendGameMessage(
                message,
                gameId,
                (apiResponse) => callback(_serviceResponseHandler.Handle(apiResponse))
            );
        }

        /// <summary>
        /// encryptedAnswersJson is passed unchanged before gameId and roundId. This service neither
        /// builds nor inspects it.
        /// </summary>
        public IEnumerator SetMatchResult(string encryptedAnswersJson, long gameId, string roundId, System.Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback.Invoke(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _gameApi.SetMatchResult(
                encryptedAnswersJson,
                gameId,
                roundId,
                (apiResponse) => callback(_serviceResponseHandler.Handle(apiResponse))
            );
        }

        /// <summary>
        /// Takes no game or round identifiers, so the request carries nothing from this service
        /// beyond the call itself.
        /// </summary>
        public IEnumerator UseExtraTime(System.Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback.Invoke(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _gameApi.UseExtraTime(
                (apiResponse) => callback(_serviceResponseHandler.Handle(apiResponse))
            );
        }

        /// <summary>
        /// Same shape as UseExtraTime: no arguments besides the callback, and only the handler's
        /// verdict is returned.
        /// </summary>
        public IEnumerator UseHint(System.Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback.Invoke(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _gameApi.UseHint(
                (apiResponse) => callback(_serviceResponseHandler.Handle(apiResponse))
            );
        }
    }
}
