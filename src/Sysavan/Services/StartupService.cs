/*
 * Calls the startup web API and turns its raw payloads into service models for the rest of the
 * client. Both requests first check internet reachability, and when it is missing they answer the
 * callback with an unreachable-internet response without calling the API. GetGameData maps the
 * account, games, friends and settings payload and stores it in gameData, which raises
 * gameDataChanged. Only after that does it pass the result through the response handler to the
 * callback. GetStartupData maps version and server-time data and sets the shared ServerTime clock,
 * corrected by the measured request duration.
 */
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Startup;
using Sysavan.Services.Models.Startup.GameData;
using Sysavan.WebApi;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Sysavan.Core.Securtiy;

namespace Sysavan.Services
{
    public class StartupService : IStartupService
    {
        /// <summary>
        /// Holds the latest mapped game-data reply. The setter raises gameDataChanged only when the
        /// assigned value differs from the current one by !=, so assigning the same object again
        /// raises nothing.
        /// </summary>
        public GameDataServiceOutput gameData
        {
            get => _gameData;
            set
            {
                if (_gameData != value)
                {
                    // The old value is captured before the field is overwritten so that listeners
                    // receive both.
                    var prev = _gameData;
                    _gameData = value;
                    gameDataChanged?.Invoke(prev, value);
                }
            }
        }
        private GameDataServiceOutput _gameData;

        /// <summary>
        /// Arguments are (previous, current). Because the backing field starts as null, previous is
        /// null on the first change.
        /// </summary>
        public event Action<GameDataServiceOutput, GameDataServiceOutput> gameDataChanged;

        /// <summary>
        /// Supplies the market module id sent with startup-data requests.
        /// </summary>
        private readonly AppSettings _appSettings;
        private readonly IServiceResponseHandler _serviceResponseHandler;
        private readonly IStartupApi _startupApi;
        private readonly InternetReachabilityChecker _internetReachabilityChecker;
        /// <summary>
        /// Used here only to decrypt the two encrypted help-cost settings.
        /// </summary>
        private readonly ICryptographyService _cryptographyService;

        public StartupService(IStartupApi startupApi, IServiceResponseHandler serviceResponseHandler, AppSettings appSettings, InternetReachabilityChecker internetReachabilityChecker, ICryptographyService cryptographyService)
        {
            _startupApi = startupApi;
            _serviceResponseHandler = serviceResponseHandler;
            _appSettings = appSettings;
            _internetReachabilityChecker = internetReachabilityChecker;
            _cryptographyService = cryptographyService;
        }

        /// <summary>
        /// Sends each cached game's id and modified date, plus the device identifier, and maps the
        /// reply into a GameDataServiceOutput.
        /// </summary>
        public IEnumerator GetGameData(WebApi.Models.Startup.GameModifiedDate[] gameModifiedDates, Action<ServiceResponse<GameDataServiceOutput>> callback)
        {
            // Without internet, the callback gets an unreachable-internet response and the
            // coroutine ends before any input is built.
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback.Invoke(new ServiceResponse<GameDataServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }

            // Unity's SystemInfo.deviceUniqueIdentifier goes out with every game-data request
            // alongside the dates.
            var input = new WebApi.Models.Startup.GameDataApiInput
            {
                gameModifiedDates = gameModifiedDates,
                deviceId = SystemInfo.deviceUniqueIdentifier
            };
            yield return _startupApi.GetGameData
            (
                input,
                apiResponse =>
                {
                    // Stays null when the reply carries no payload, and in that case the handler
                    // receives null output.
                    GameDataServiceOutput output = null;

                    // When payload is present, the mapping below dereferences accountDetails,
                    // settings, notSeenReportCount and each game's users, results and rounds
                    // without checks, so all of them must be present. extraTimeHelpCost and
                    // hintHelpCost arrive encrypted; each is decrypted through
                    // _cryptographyService with a fixed key string and then passed to int.Parse.
                    // If the decrypted text is not an integer, int.Parse throws, and neither
                    // gameData nor the callback is reached.
                    if (apiResponse.payload != null)
                    {
                        // Copies the payload field by field. Most collections are materialized
                        // with ToList or ToArray. dailyRewards is left as a deferred Select, so
                        // every enumeration projects the payload's rewards again; it is null
                        // whenever dailyRewardDay is null. Several fields are renamed on the way:
                        // firstGamePlayed becomes isFirstGamePlayed, nextValidAdTime becomes
                        // nextAdValidTime, the payload's rounds become gameRounds, its gameRounds
                        // become userGameRounds, and seen becomes markedQuestionsAsSeen.
                        output = new GameDataServiceOutput
                        {
                            accountDetails = new AccountDetailsServiceModel
                            {
                                friendlyGameRequest = apiResponse.payload.accountDetails.friendlyGameRequest,
                                avatarPartIds = apiResponse.payload.accountDetails.avatarPartIds,
                                chatBlocked = apiResponse.payload.accountDetails.chatBlocked,
                                chatEnabled = apiResponse.payload.accountDetails.chatEnabled,
                                coins = apiResponse.payload.accountDetails.coins,
                                displayName = apiResponse.payload.accountDetails.displayName,
                                email = apiResponse.payload.accountDetails.email,
                                emailConfirmed = apiResponse.payload.accountDetails.emailConfirmed,
                                energies = apiResponse.payload.accountDetails.energies,
                                experience = apiResponse.payload.accountDetails.experience,
                                friendlyGameCount = apiResponse.payload.accountDetails.friendlyGameCount,
                                notificationToken = apiResponse.payload.accountDetails.notificationToken,
                                id = apiResponse.payload.accountDetails.id,
                                inventoryOfAvatarPartIds = apiResponse.payload.accountDetails.inventoryOfAvatarPartIds,
                                isFirstGamePlayed = apiResponse.payload.accountDetails.firstGamePlayed,
                                isTutorialCompleted = apiResponse.payload.accountDetails.tutorialCompleted,
                                isGuest = apiResponse.payload.accountDetails.isGuest,
                                lastReceivedEnergyDate = apiResponse.payload.accountDetails.lastReceivedEnergyDate,
                                lastRequestDonationDate = apiResponse.payload.accountDetails.lastRequestDonationDate,
                                level = apiResponse.payload.accountDetails.level,
                                newsLastSeenDate = apiResponse.payload.accountDetails.newsLastSeenDate,
                                nextAdValidTime = apiResponse.payload.accountDetails.nextValidAdTime,
                                notificationEnabled = apiResponse.payload.accountDetails.notificationEnabled,
                                notSeenNewsCount = apiResponse.payload.accountDetails.notSeenNewsCount,
                                renameAbilityCount = apiResponse.payload.accountDetails.renameAbilityCount,
                                score = apiResponse.payload.accountDetails.score,
                                stickerPacks = apiResponse.payload.accountDetails.stickerPacks,
                                vipExpirationDate = apiResponse.payload.accountDetails.vipExpirationDate
                            },
                            allowedSubmitQuestions = apiResponse.payload.allowedSubmitQuestions,
                            dailyRewards = (apiResponse.payload.dailyRewardDay == null) ? null : apiResponse.payload.dailyRewards.Select(r => new DailyRewardServiceModel
                            {
                                coins = r.coins,
                                day = r.day,
                                energies = r.energies,
                            }),
                            dailyRewardDay = apiResponse.payload.dailyRewardDay,
                            friendlyGameRequests = apiResponse.payload.friendlyGameRequests.Select(item => new GameRequestServiceModel
                            {
                                avatarPartIds = item.avatarpartIds,
                                displayName = item.displayName,
                                level = item.level,
                                score = item.score,
                                userId = item.userId
                            }).ToList(),
                            friends = apiResponse.payload.friends.Select(item => new FriendServiceModel
                            {
                                avatarPartIds = item.avatarPartIds,
                                displayName = item.displayName,
                                level = item.level,
                                score = item.score,
                                id = item.id
                            }).ToList(),
                            gameChats = apiResponse.payload.gameChats.Select(item => new GameChatServiceModel
                            {
                                count = item.count,
                                gameId = item.gameId
                            }).ToArray(),
                            games = apiResponse.payload.games.Select(item => new GameServiceModel
                            {
                                difficulty = item.difficulty,
                                endDate = item.endDate,
                                firstUser = new GameServiceModel.UserModel
                                {
                                    avatarPartIds = item.firstUser.avatarPartIds,
                                    displayName = item.firstUser.displayName,
                                    id = item.firstUser.id,
                                    level = item.firstUser.level,
                                    points = item.firstUser.points
                                },
                                firstUserGameResult = new GameServiceModel.UserGameResultModel
                                {
                                    coinsReward = item.firstUserGameResult.coinsReward,
                                    experienceReward = item.firstUserGameResult.experienceReward,
                                    receivedScore = item.firstUserGameResult.receivedScore
                                },
                                gameModifiedDate = item.gameModifiedDate,
                                gameRounds = item.rounds.Select(gameRound => new GameServiceModel.GameRoundModel
                                {
                                    categories = gameRound.categories,
                                    encryptedGameJson = gameRound.encryptedGameJson,
                                    gameJson = gameRound.gameJson,
                                    round = gameRound.round,
                                    selectedCategory = gameRound.selectedCategory
                                }).ToArray(),
                                gameState = item.gameState,
                                gameType = item.gameType,
                                id = item.id,
                                secondUser = new GameServiceModel.UserModel
                                {
                                    avatarPartIds = item.secondUser.avatarPartIds,
                                    displayName = item.secondUser.displayName,
                                    id = item.secondUser.id,
                                    level = item.secondUser.level,
                                    points = item.secondUser.points
                                },
                                secondUserGameResult = new GameServiceModel.UserGameResultModel
                                {
                                    coinsReward = item.secondUserGameResult.coinsReward,
                                    experienceReward = item.secondUserGameResult.experienceReward,
                                    receivedScore = item.secondUserGameResult.receivedScore
                                },
                                startDate = item.startDate,
                                turnStartedDate = item.turnStartedDate,
                                userGameRounds = item.gameRounds.Select(userGameRound => new GameServiceModel.UserGameRoundModel
                                {
                                    createdDate = userGameRound.createdDate,
                                    finished = userGameRound.finished,
                                    id = userGameRound.id,
                                    round = userGameRound.round,
                                    markedQuestionsAsSeen = userGameRound.seen,
                                    userGameRoundDetails = userGameRound.gameRoundDetails.Select(userGameRoundDetail => new GameServiceModel.UserGameRoundModel.UserGameRoundDetailModel
                                    {
                                        answerJson = userGameRoundDetail.answerJson,
                                        endDate = userGameRoundDetail.endDate,
                                        id = userGameRoundDetail.id,
                                        index = userGameRoundDetail.index,
                                        rightAnswered = userGameRoundDetail.rightAnswered,
                                        startDate = userGameRoundDetail.startDate
                                    }).ToArray(),
                                    userId = userGameRound.userId
                                }).ToArray()
                            }).ToArray(),
                            groupId = apiResponse.payload.groupId,
                            hasGroup = apiResponse.payload.hasGroup,
                            notFoundGameIds = apiResponse.payload.notFoundGameIds,
                            notSeenReportCount = new NotSeenReportCountServiceModel
                            {
                                bug = apiResponse.payload.notSeenReportCount.bug,
                                content = apiResponse.payload.notSeenReportCount.content,
                                criticism = apiResponse.payload.notSeenReportCount.criticism,
                                payment = apiResponse.payload.notSeenReportCount.payment,
                                suggestNewFeature = apiResponse.payload.notSeenReportCount.suggestNewFeature
                            },
                            settings = new SettingsServiceModel
                            {
                                accepetedQuestionCoinsReward = apiResponse.payload.settings.accepetedQuestionCoinsReward,
                                changeCategoriesCoins = apiResponse.payload.settings.changeCategoriesCoins,
                                dailyFriendlyGameCount = apiResponse.payload.settings.dailyFriendlyGameCount,
                                energyCapacity = apiResponse.payload.settings.energyCapacity,
                                extraTimeHelpCost = int.Parse(_cryptographyService.Decrypt(apiResponse.payload.settings.encryptedExtraTimeCoins, "SETTINGS_DECRYPTION_KEY_PLACEHOLDER")),
                                hintHelpCost = int.Parse(_cryptographyService.Decrypt(apiResponse.payload.settings.encryptedHelpCoins, "SETTINGS_DECRYPTION_KEY_PLACEHOLDER")),
                                inviteCoinsReward = apiResponse.payload.settings.inviteCoinsReward,
                                minutesToGiveEnergy = apiResponse.payload.settings.minutesToGiveEnergy,
                                rankedMatchCoins = apiResponse.payload.settings.rankedMatchCoins,
                                requestDonationCooldownMinutes = apiResponse.payload.settings.requestDonationCooldownMinutes,
                                videoSeenEnergiesReward = apiResponse.payload.settings.videoSeenEnergiesReward,
                                dayFirstUserCoinReward = apiResponse.payload.settings.dayFirstUserCoinReward,
                                daySecondUserCoinReward = apiResponse.payload.settings.daySecondUserCoinReward,
                                dayThirdUserCoinReward = apiResponse.payload.settings.dayThirdUserCoinReward,
                                monthFirstUserCoinReward = apiResponse.payload.settings.monthFirstUserCoinReward,
                                monthSecondUserCoinReward = apiResponse.payload.settings.monthSecondUserCoinReward,
                                monthThirdUserCoinReward = apiResponse.payload.settings.monthThirdUserCoinReward,
                                weekFirstUserCoinReward = apiResponse.payload.settings.weekFirstUserCoinReward,
                                weekSecondUserCoinReward = apiResponse.payload.settings.weekSecondUserCoinReward,
                                weekThirdUserCoinReward = apiResponse.payload.settings.weekThirdUserCoinReward,
                                renameCoins = apiResponse.payload.settings.renameCoins,
                                completingTutorialCoinsReward = apiResponse.payload.settings.completingTutorialCoinsReward,
                                creatingGroupCoins = apiResponse.payload.settings.creatingGroupCoins,
                                donatingCoinAmount = apiResponse.payload.settings.donatingCoinAmount,
                                donatingEnergyAmount = apiResponse.payload.settings.donatingEnergyAmount,
                                drawEachTrueAnswerCoinsReward = apiResponse.payload.settings.drawEachTrueAnswerCoinsReward,
                                loseEachTrueAnswerCoinsReward = apiResponse.payload.settings.loseEachTrueAnswerCoinsReward,
                                winEachTrueAnswerCoinsReward = apiResponse.payload.settings.winEachTrueAnswerCoinsReward,
                                reducingCoinsOnTimeFinished = apiResponse.payload.settings.reducingCoinsOnTimeFinished
                            },
                            settingsModifiedDate = apiResponse.payload.settingsModifiedDate,
                            levelsModifiedDate = apiResponse.payload.levelsModifiedDate,
                            shopsModifiedDate = apiResponse.payload.shopsModifiedDate,
                        };
                    }

                    // Only a mapped payload replaces gameData, so a reply without one keeps the
                    // previous data and raises no change event. The assignment happens before the
                    // callback so that callback code, such as StartupHelperService, can read the
                    // new data through gameData.
                    if (output != null) 
                        gameData = output;

                    // The handler receives both the raw API response and the mapped output, which
                    // may be null, and builds the ServiceResponse the caller gets.
                    callback.Invoke(_serviceResponseHandler.Handle(apiResponse, output));
                }
            );
        }

        /// <summary>
        /// Fetches version information for the configured market module and uses the reply's server
        /// time to set ServerTime.now.
        /// </summary>
        public IEnumerator GetStartupData(Action<ServiceResponse<StartupDataServiceOutput>> callback)
        {
            // Applies the same reachability guard as GetGameData, with the same early callback and
            // exit.
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback.Invoke(new ServiceResponse<StartupDataServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }

            // Taken just before the request so that the time until the reply arrives can be
            // measured.
            var startTime = DateTime.Now;
            yield return _startupApi.GetStartupData
            (
                _appSettings.marketModule.id,
                apiResponse =>
                {
                    // Stays null without a payload, and then ServerTime is left untouched.
                    StartupDataServiceOutput output = null;

                    if (apiResponse.payload != null)
                    {
                        // The version fields and update text are copied unchanged, and no version
                        // comparison happens here.
                        output = new StartupDataServiceOutput
                        {
                            minVersion = apiResponse.payload.minVersion,
                            serverTime = apiResponse.payload.serverTime,
                            targetVersion = apiResponse.payload.targetVersion,
                            updateMessage = apiResponse.payload.updateMessage,
                            updateLink = apiResponse.payload.updateLink
                        };
                        // The wall-clock time from before the request until this callback, with
                        // DateTime.Now read on both sides.
                        var rtt = DateTime.Now - startTime;
                        // The server time is moved back by the whole elapsed time. For example, a
                        // reported server time T after a request that took 2 seconds sets
                        // ServerTime.now to T minus 2 seconds.
                        ServerTime.now = output.serverTime.Subtract(rtt);
                    }

                    // Both the success and no-payload paths reach this single callback invocation.
                    callback.Invoke(_serviceResponseHandler.Handle(apiResponse, output));
                }
            );
        }
    }
}
