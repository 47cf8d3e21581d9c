/*
 * Drives the startup screen. It instantiates preloaded resources, wires global error dialogs for
 * server responses, then runs a chain of service calls before loading either the login scene or
 * the main scene. Each service step starts a coroutine through ServiceRunner.Run and stores the
 * response in a captured local through its callback. The returned task's onFinish reads that
 * response and calls the next step's onDone only on success. Failures open prompts whose retry
 * re-runs that step or the whole chain through StartLoading, and whose quit closes the
 * application. Progress is split into three segments: resources, service steps and scene loading.
 */
using System;
using System.Collections;
using Sysavan.Core.Dialogs;
using Sysavan.Domain.Enums;
using Sysavan.Domain.Genuines;
using Sysavan.Domain.Levels;
using Sysavan.Domain.Shops;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Genuines;
using Sysavan.Services.Models.Startup;
using Sysavan.Services.Models.Startup.GameData;
using Sysavan.WebApi.Infrastructure;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Zenject;
using GameAnalyticsSDK;
using IngameDebugConsole;
using Object = UnityEngine.Object;

namespace Sysavan.Presentation.Startup
{
    public class StartupUI : MonoBehaviour
    {
        [Header("Progress Bar")]
        public ProgressBar progressBar;

        public ProgressSplitter progressSplitter;

        /// <summary>
        /// Segment indices in progressSplitter: 0 for resource loading, 1 for the service chain and
        /// 2 for scene loading; LoadSceneAsync passes 2 as a literal for the last one.
        /// </summary>
        private const int LOAD_NEXT_SCENE_PROGRESS_SEGMENT = 2;
        private const int LOAD_RESOURCES_PROGRESS_SEGMENT = 0;
        private const int LOAD_SERVICES_PROGRESS_SEGMENT = 1;

        public TextAsset file;

        /// <summary>
        /// Each entry is instantiated from Resources by path in LoadResources; disabled entries are
        /// not instantiated but still take one progress step.
        /// </summary>
        [Header("Preloading Resources")]
        public ResourceModel[] resources;

        public TextMeshProUGUI versionText;

        private IAccountService _accountService;
        private IApplicationService _applicationService;
        private DiContainer _diContainer;
        private IGameHelperService _gameHelperService;
        private IGenuineService _genuineService;
        private InternetReachabilityChecker _internetReachabilityChecker;
        private ILevelsService _levelsService;
        private IMessagingService _messagingService;
        private IOneTimeRunService _oneTimeRunService;
        private IPendingRequestService _pendingRequestService;
        private IPingService _pingService;
        private ResponsePreprocessorService _responsePreprocessorService;
        private ServiceRunner _serviceRunner;
        private IShopsService _shopsService;
        private IStartupHelperService _startupHelperService;
        private IStartupService _startupService;
        private ITutorialService _tutorialService;

        /// <summary>
        /// Zenject method injection stores the services in fields; LogErrorHandler is only
        /// initialized here and not kept.
        /// </summary>
        [Inject]
        public void Initialize(IStartupService startupService, IAccountService accountService,
            IPingService pingService, IStartupHelperService startupHelperService,
            IGameHelperService gameHelperService, IShopsService shopsService, ILevelsService levelsService,
            IMessagingService messagingService, ServiceRunner serviceRunner, IPendingRequestService pendingRequestService,
            IApplicationService applicationService, IOneTimeRunService oneTimeRunService, 
            IGenuineService genuineService, ITutorialService tutorialService, 
            InternetReachabilityChecker internetReachabilityChecker,
            ResponsePreprocessorService responsePreprocessorService,
            LogErrorHandler logErrorHandler, DiContainer diContainer)
        {
            _startupService = startupService;
            _accountService = accountService;
            _pingService = pingService;
            _startupHelperService = startupHelperService;
            _shopsService = shopsService;
            _levelsService = levelsService;
            _gameHelperService = gameHelperService;
            _messagingService = messagingService;
            _serviceRunner = serviceRunner;
            _pendingRequestService = pendingRequestService;
            _applicationService = applicationService;
            _oneTimeRunService = oneTimeRunService;
            _genuineService = genuineService;
            _tutorialService = tutorialService;
            _internetReachabilityChecker = internetReachabilityChecker;
            _responsePreprocessorService = responsePreprocessorService;
            _diContainer = diContainer;
            logErrorHandler.Initialize();
        }


        /// <summary>
        /// Runs the genuine check and decides from its output whether startup may continue. Success
        /// with quitIfNotGenuine false, or with no error, calls onDone. An emulator, signature,
        /// cloner or lock file error opens a message whose closing quits, and onDone is never
        /// called, so the chain stops there. Any other error value shows nothing and also stops the
        /// chain. A failed request prompts retry or quit, and closing that prompt quits as well.
        /// </summary>
        private void CheckThenSubmitGenuineError(Action onDone)
        {
            
            ServiceResponse<GenuineServiceOutput> genuineServiceResponse = null;
            
            // The callback stores the response in this local, which the onFinish set below reads.
            var result = _serviceRunner.Run(_genuineService.CheckThenSubmitGenuineError(response =>
            {
                genuineServiceResponse = response;
            }));
            
            result.onFinish = () =>
            {
                // A response already dealt with elsewhere ends this step without calling onDone.
                if(genuineServiceResponse.isHandled)
                    return true;
                
                if (genuineServiceResponse.isSucceeded)
                {
                    var genuineError = genuineServiceResponse.output.error;
                    
                    if (!genuineServiceResponse.output.quitIfNotGenuine || !genuineError.HasValue)
                    {
                        onDone();
                        return true;
                    }

                    if (genuineError.HasValue)
                    {
                        switch (genuineError.GetValueOrDefault())
                        {
                            case GenuineError.RunOnEmulator:
                                var messageBox = DialogBoxManager.Get<MessageBox>()
                                    .Open("خطا", $"نمی‌تونی بازی رو روی شبیه ساز اجرا کنی", Commands.OkCancel, MessageType.Error);
                                messageBox.onClose += _ =>
                                {
                                    _applicationService.Quit();
                                };
                                break;
                            case GenuineError.InvalidSignature:
                            case GenuineError.RunByCloner:
                            case GenuineError.NoValidLockFile:
                                messageBox = DialogBoxManager.Get<MessageBox>()
                                    .Open("خطا", $"لطفا نسخه اصلی را اجرا کنید", Commands.OkCancel, MessageType.Error);
                                messageBox.onClose += _ =>
                                {
                                    _applicationService.Quit();
                                };
                                break;
                        }
                    }
                    return true;
                }
                
                var promptBox = _serviceRunner.Prompt(genuineServiceResponse, RetryMode.RetryOrQuit);
                promptBox.onRetry = () =>
                {
                    CheckThenSubmitGenuineError(onDone);
                };
                promptBox.onClose = _applicationService.Quit;
                return true;
            };
        }

        /// <summary>
        /// Fetches game data. On success it creates the tutorial cache for users who have not
        /// completed the tutorial, then continues. On failure an already-logged-in result gets a
        /// fixed message with retry or quit. Other failures offer retry only when consecutive game
        /// data errors have occurred. With that flag set, closing the prompt resets the counter and
        /// restarts the application; otherwise closing leaves the chain stopped.
        /// </summary>
        private void GetGameData(Action onDone)
        {
            ServiceResponse<GameServiceModel[]> gameDataResponse = null;

            var result = _serviceRunner.Run(_startupHelperService.GetGameData(true, response =>
            {
                gameDataResponse = response;
            }));

            result.onFinish = (() =>
            {
                if(gameDataResponse.isHandled)
                    return true;
                
                if (gameDataResponse.isSucceeded)
                {
                    if(!_tutorialService.isTutorialCompleted)
                        _tutorialService.CreateCacheIfNotExists();
                    onDone();
                    return true;
                }
                
                MessageBoxResult promptBox;
                if (gameDataResponse.resultCode == ApiResultCode.AlreadyLoggedIn)
                    promptBox = _serviceRunner.Prompt(msg: "امکان ورود همزمان دو کاربر با یک حساب وجود نداره", mode: RetryMode.RetryOrQuit, messageType: MessageType.Error);
                else
                    promptBox = _serviceRunner.Prompt(gameDataResponse,
                        _startupHelperService.isConsecutiveGameDataErrorOccurred
                            ? RetryMode.RetryOrQuit
                            : RetryMode.NoRetry);
                promptBox.onRetry = () =>
                {
                    GetGameData(onDone);
                };
                promptBox.onQuit = _applicationService.Quit;
                promptBox.onClose = () =>
                {
                    if (!_startupHelperService.isConsecutiveGameDataErrorOccurred)
                        return;

                    _startupHelperService.ResetConsecutiveGameDataErrorCounter();
                    _applicationService.Restart();
                };
                return true;
            });
        }

        /// <summary>
        /// First step of the chain: fetches startup data and compares Application.version against
        /// minVersion and targetVersion. Below minVersion, a forced update dialog opens, the shop
        /// cache and all games are deleted, and onDone is not called. Below only targetVersion, an
        /// optional update dialog continues through onDone if the user declines it. Otherwise
        /// onDone runs at once.
        /// </summary>
        private void GetStartUpData(Action onDone)
        {
            ServiceResponse<StartupDataServiceOutput> startupResponse = null;
            
            var result = _serviceRunner.Run(_startupService.GetStartupData(response =>
            {
                startupResponse = response;
            }));

            result.onFinish = () =>
            {
                if(startupResponse.isHandled)
                    return true;
                
                if (startupResponse.isSucceeded)
                {
                    if(_oneTimeRunService.CheckIfStartupData())
                        GameAnalytics.NewDesignEvent(@"FirstTimeRun:StartupData");
                    
                    var localVersion = Application.version;
                    print(startupResponse.output.minVersion);
                    print(startupResponse.output.targetVersion);

                    if (!PlatformVersion.IsUpToDate(localVersion, startupResponse.output.minVersion))
                    {
                        PromptNecessaryUpdate(
                            startupResponse.output.updateMessage, startupResponse.output.updateLink);
                        
                        _shopsService.ClearCache();
                        _gameHelperService.DeleteAllGames();
                        
                    }
                    else if (!PlatformVersion.IsUpToDate(localVersion, startupResponse.output.targetVersion))
                    {
                        PromptOptionalUpdate(
                            startupResponse.output.updateMessage, startupResponse.output.updateLink,
                            onDone);
                    }
                    else
                    {
                        onDone();
                    }
                    return true;
                }
                
                // Stays true unless the ping callback reports otherwise, so it picks between the
                // server-unreachable message and the no-internet message.
                var isInternetAvailable = true;

                // A network error while the internet still counts as reachable is checked with a
                // ping, to tell a server outage from a lost connection. Other failures, including
                // HTTP 404 with its fixed message, go straight to a prompt. Retries in both
                // branches restart the whole chain through StartLoading.
                if (startupResponse.isNetworkError && !startupResponse.isInternetNotReachable)
                {
                    //Check Ping
                    var checkPingResult = _serviceRunner.Run(_pingService.Echo(pingResponse =>
                    {
                        isInternetAvailable = pingResponse;
                    }));

                    checkPingResult.onFinish = () =>
                    {
                        var description = isInternetAvailable ? "ارتباط با سرور ممکن نیست لطفا بعدا تلاش کنید" : "ارتباط با اینترنت نداری";
                        
                        var msgBox = _serviceRunner.Prompt(description, RetryMode.RetryOrQuit, messageType: MessageType.Error);
                        msgBox.onRetry = () => StartLoading();
                        msgBox.onQuit = () => _applicationService.Quit();
                        return true;
                    };
                    
                    
                }
                else
                {
                    MessageBoxResult promptBox;
                    if (startupResponse.httpStatusCode == 404)
                        promptBox = _serviceRunner.Prompt(msg: "ارتباط با سرور ممکن نیست لطفا بعدا تلاش کنید", mode: RetryMode.RetryOrQuit, messageType: MessageType.Error);
                    else
                        promptBox = _serviceRunner.Prompt(startupResponse);

                    promptBox.onRetry = () => StartLoading();
                    promptBox.onQuit = () => _applicationService.Quit();
                }

                return true;
            };
        }

        /// <summary>
        /// Fetches all level descriptors; a failure prompts a retry of this step alone or a quit.
        /// It is the last service step before the main scene loads.
        /// </summary>
        private void LoadLevelDescriptors(Action onDone)
        {
            ServiceResponse<LevelDescriptor[]> levelDescriptorsResponse = null;
            
            var result = _serviceRunner.Run(_levelsService.GetAll(response =>
            {
                levelDescriptorsResponse = response;
            }));

            result.onFinish = () =>
            {
                if(levelDescriptorsResponse.isHandled)
                    return true;
                
                if (levelDescriptorsResponse.isSucceeded)
                {
                    onDone();
                    return true;
                }

                var promptBox = _serviceRunner.Prompt(levelDescriptorsResponse);
                promptBox.onRetry = () => LoadLevelDescriptors(onDone);
                promptBox.onQuit = () => _applicationService.Quit();
                return true;
            };
        }

        /// <summary>
        /// Instantiates each enabled resource prefab, yielding a frame after every progress step.
        /// The segment gets resources.Length + 1 steps because a GameAnalytics prefab advances
        /// twice, once before and once after GameAnalytics.Initialize. For example, three resources
        /// with one analytics prefab take four steps. A prefab holding a DebugLogManager is kept
        /// across scene loads and stored in ShowDebugConsole.debugLogManager; if one is already
        /// stored, the new copy is destroyed instead.
        /// </summary>
        private IEnumerator LoadResources()
        {
            progressBar.amount = 0;
            
            yield return null;
            
            progressSplitter.segments[LOAD_RESOURCES_PROGRESS_SEGMENT].steps = resources.Length + 1;
            
            for (var i = 0; i < resources.Length; i++)
            {
                if (!resources[i].enabled)
                {
                    progressSplitter.NextStep(LOAD_RESOURCES_PROGRESS_SEGMENT);
                    yield return null;
                    continue;
                }

                var instance = (GameObject) Instantiate(Resources.Load(resources[i].path));
                
                if (instance.GetComponent<GameAnalytics>())
                {
                    progressSplitter.NextStep(LOAD_RESOURCES_PROGRESS_SEGMENT);
                    yield return null;
                    GameAnalytics.Initialize();
                    progressSplitter.NextStep(LOAD_RESOURCES_PROGRESS_SEGMENT);
                    yield return null;
                    continue;
                }
                // A SceneContext prefab needs no further setup after instantiation and only
                // advances progress.
                if (instance.GetComponent<SceneContext>())
                {
                    progressSplitter.NextStep(LOAD_RESOURCES_PROGRESS_SEGMENT);
                    yield return null;
                    continue;
                }
                var debugLogManager = instance.GetComponent<DebugLogManager>();
                if (debugLogManager)
                {
                    if (ShowDebugConsole.debugLogManager)
                        Destroy(instance.gameObject);
                    else
                    {
                        DontDestroyOnLoad(debugLogManager.gameObject);
                        ShowDebugConsole.debugLogManager = debugLogManager;
                    }
                }
                
                progressSplitter.NextStep(LOAD_RESOURCES_PROGRESS_SEGMENT);
                yield return null;
            }
        }

        /// <summary>
        /// Loads the scene by build index and feeds the operation's progress into segment 2 every
        /// frame until isDone.
        /// </summary>
        private IEnumerator LoadSceneAsync(int sceneIndex)
        {
            var loadingScene = SceneManager.LoadSceneAsync(sceneIndex);
            
            while (!loadingScene.isDone)
            {
                print("LoadSceneAsync progress " + loadingScene.progress);
                progressSplitter.SetProgressManually(2,loadingScene.progress);
                yield return null;
            }
        }

        /// <summary>
        /// Fetches shops; success continues, and failure prompts a retry of this step or a quit.
        /// </summary>
        private void LoadShops(Action onDone)
        {
            ServiceResponse<Shop> shopsResponse = null;
            
            var result = _serviceRunner.Run(_shopsService.GetAll(response =>
            {
                shopsResponse = response;
            }));

            result.onFinish = () =>
            {
                if(shopsResponse.isHandled)
                    return true;
                
                if (shopsResponse.isSucceeded)
                {
                    onDone();
                    return true;
                }

                var promptBox = _serviceRunner.Prompt(shopsResponse);
                promptBox.onRetry = () => LoadShops(onDone);
                promptBox.onQuit = () => _applicationService.Quit();
                return true;
            };
        }

        /// <summary>
        /// Loads build index 1 when login is needed and index 2 otherwise.
        /// </summary>
        private IEnumerator OnLoadingDone(bool loginNeeded)
        {
            yield return LoadSceneAsync(loginNeeded ? 1 : 2);
        }

        /// <summary>
        /// Ok opens the update link and leaves the app running without continuing startup; any
        /// other choice quits.
        /// </summary>
        private void PromptNecessaryUpdate(string updateMessage, string updateLink)
        {
            var msgBox = DialogBoxManager.Get<MessageBox>()
                .Open("بروزرسانی اجباری", updateMessage, Commands.OkCancel, MessageType.Error);
            msgBox.onClose += (dialogBox) =>
            {
                if ((dialogBox as MessageBox).selectedButton == MessageBox.Button.Ok)
                {
                    Application.OpenURL(updateLink);
                    return;
                }
                _applicationService.Quit();
            };
        }

        /// <summary>
        /// Yes opens the update link and does not continue; any other choice calls onIgnore, which
        /// resumes the startup chain.
        /// </summary>
        private void PromptOptionalUpdate(string updateMessage, string updateLink, Action onIgnore)
        {
            var msgBox = DialogBoxManager.Get<MessageBox>()
                .Open("بروزرسانی", updateMessage, Commands.YesNo, MessageType.Question);
            msgBox.onClose += (dialogBox) =>
            {
                if ((dialogBox as MessageBox).selectedButton == MessageBox.Button.Yes)
                {
                    Application.OpenURL(updateLink);
                    return;
                }
                onIgnore();
            };
        }

        /// <summary>
        /// Replays a stored pending request before the tokens are checked. With no stored request
        /// it continues at once. If ValidateTokens with a 120-second threshold does not return
        /// Valid, the request is deleted and skipped. With no internet it prompts to retry this
        /// step. Otherwise the restored request is sent, and startup continues once it completes,
        /// whether or not it succeeded.
        /// </summary>
        private void RunPendingRequest(Action onDone)
        {
            if (_pendingRequestService.pendingRequest == null)
            {
                onDone();
                return;
            }

            if (_accountService.ValidateTokens(120) != OAuthTokensValidationResult.Valid)
            {
                _pendingRequestService.Delete();
                onDone();
                return;
            }
            
            if (_internetReachabilityChecker.IsNotReachable())
            {
                var promptBox = _serviceRunner.Prompt(msg: "ارتباط با اینترنت نداری", mode: RetryMode.RetryOrQuit,
                    messageType: MessageType.Error);
                promptBox.onRetry = () => RunPendingRequest(onDone);
                promptBox.onQuit = () => _applicationService.Quit();
                return;
            }
            
            var lastRequest = _pendingRequestService.Restore();
            
            StartCoroutine(WaitForPersistentRequest(lastRequest, onDone));
        }

        /// <summary>
        /// Unity runs this as a coroutine that forwards progress from every segment to the bar.
        /// Resources load first because ConsoleCommands is attached to the DebugLogManager object,
        /// so ShowDebugConsole.debugLogManager must be set by then. The response preprocessor
        /// callbacks are assigned before StartLoading, so the first requests already use these
        /// dialogs.
        /// </summary>
        private IEnumerator Start()
        {
            progressSplitter.onProgress = progress =>
            {
                print($"progress: {progress}");
                progressBar.amount = progress;
            };
            
            versionText.text = "نسخه  " + Application.version;
            
            yield return LoadResources();
            
            _diContainer.InstantiateComponent<ConsoleCommands>(ShowDebugConsole.debugLogManager.gameObject);

            // For an invalidated access token or an invalid version, retry means a full
            // application restart; general errors only show a message with no retry.
            _responsePreprocessorService.onInvalidateAccessToken = () =>
            {
                var msgBox = _serviceRunner.Prompt("دسترسی به حساب کاربری ممکن نیست", RetryMode.RetryOrQuit,
                    MessageType.Error);
                msgBox.onRetry = () => _applicationService.Restart();
                msgBox.onQuit = () => _applicationService.Quit();
            };
            
            _responsePreprocessorService.onGeneralError = errorMessage =>
            {
                _serviceRunner.Prompt(errorMessage, RetryMode.NoRetry, MessageType.Error);
            };

            _responsePreprocessorService.onInvalidVersion = message =>
            {
                var msgBox = _serviceRunner.Prompt(message, RetryMode.RetryOrQuit, MessageType.Error);
                msgBox.onRetry = () => _applicationService.Restart();
                msgBox.onQuit = () => _applicationService.Quit();
            };
            
            if(_oneTimeRunService.CheckIfStartupUI())
                GameAnalytics.NewDesignEvent(@"FirstTimeRun:StartupUI");

            StartLoading();
        }

        /// <summary>
        /// Runs the service chain in order: startup data, genuine check, pending request and token
        /// validation. It then loads either the login scene, or game data, stickers, shops, level
        /// descriptors and the main scene. The services segment is reset first so a retry from the
        /// top starts its progress over. That segment advances three times on the login path and
        /// four times on the main path.
        /// </summary>
        private void StartLoading()
        {
            progressSplitter.segments[LOAD_SERVICES_PROGRESS_SEGMENT].Reset();
            
            GetStartUpData(() =>
            {
                print("GetStartUpData done");
                
                progressSplitter.NextStep(LOAD_SERVICES_PROGRESS_SEGMENT);
                
                CheckThenSubmitGenuineError(()=>
                {
                    print("CheckThenSubmitGenuineError done");
                    
                    RunPendingRequest(() =>
                    {
                        print("RunPersistentRequest done");
                        ValidateTokens(loginNeeded =>
                        {
                            print("ValidateTokens done");
                            
                            progressSplitter.NextStep(LOAD_SERVICES_PROGRESS_SEGMENT);
                    
                            if (loginNeeded)
                            {
                                progressSplitter.NextStep(LOAD_SERVICES_PROGRESS_SEGMENT);
                                StartCoroutine(OnLoadingDone(true));
                            }
                            else
                            {
                                GetGameData(() =>
                                {
                                    print("GetGameData done");
                                    
                                    progressSplitter.NextStep(LOAD_SERVICES_PROGRESS_SEGMENT);
                            
                                    _messagingService.LoadStickers("Stickers");
                            
                                    LoadShops(() =>
                                    {
                                        print("LoadShops done");
                                        progressSplitter.NextStep(LOAD_SERVICES_PROGRESS_SEGMENT);
                                        LoadLevelDescriptors(() => StartCoroutine(OnLoadingDone(false)));
                                    });
                                });
                            }
                        });
                    });
                });
            });
        }

        /// <summary>
        /// Decides whether login is needed and passes true to onDone when it is. The threshold is
        /// two days, 2 × 86400 = 172800 seconds. Missing tokens mean login, and valid tokens mean
        /// no login. Anything else triggers a refresh: success continues without login, and
        /// InvalidRefreshToken requires login. Other failures prompt; retry reruns the whole chain
        /// when the internet was unreachable and restarts the application otherwise.
        /// </summary>
        private void ValidateTokens(Action<bool> onDone)
        {
            var expireThreshold = (int) (TimeSpan.FromDays(2).TotalSeconds);

            var validationResult = _accountService.ValidateTokens(expireThreshold);
            if (validationResult == OAuthTokensValidationResult.TokensNotFound)
            {
                onDone(true);
                return;
            }
            if (validationResult == OAuthTokensValidationResult.Valid)
            {
                onDone(false);
                return;
            }
            
            print("Refreshing Tokens");
            
            ServiceResponse refreshTokenResponse = null;
            
            var result = _serviceRunner.Run(_accountService.RefreshTokens(response =>
            {
                refreshTokenResponse = response;
            }));

            result.onFinish = () =>
            {
                if (refreshTokenResponse.isSucceeded)
                {
                    onDone(false);
                    return true;
                }

                if (refreshTokenResponse.resultCode == ApiResultCode.InvalidRefreshToken)
                {
                    onDone(true);
                    return true;
                }
                
                var promptBox = _serviceRunner.Prompt(refreshTokenResponse);
                promptBox.onRetry = () =>
                {
                    if(refreshTokenResponse.isInternetNotReachable)
                        StartLoading();
                    else
                        _applicationService.Restart();
                };
                promptBox.onQuit = () => _applicationService.Quit();
                return true;
            };
        }

        /// <summary>
        /// Waits for the request to finish, deletes the stored copy only if it succeeded, and
        /// continues either way.
        /// </summary>
        private IEnumerator WaitForPersistentRequest(UnityWebRequest request, Action onDone)
        {
            yield return request.SendWebRequest();
            _pendingRequestService.DeleteIfRequestSucceeded(request);
            onDone();
        }

        /// <summary>
        /// Inspector entry for LoadResources: path is a Resources path, and setting enabled to
        /// false skips instantiation.
        /// </summary>
        [Serializable]
        public struct ResourceModel
        {
            public bool enabled;
            public string path;
        }
    }
}
