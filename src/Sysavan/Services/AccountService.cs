/*
 * Wraps the account web API as Unity coroutines and keeps the locally cached account and friend
 * data in step with the server. Every public coroutine first checks internet reachability and,
 * when offline, invokes its callback at once with an unreachable-internet response and ends.
 * Otherwise it calls the matching API method, updates the shared game data held by the startup
 * service only when the call succeeded or returned a payload, and passes the result through the
 * response handler to the callback. Login and token refresh store the new tokens in the user token
 * service, which ValidateTokens later inspects. A handler on the startup service's game-data event
 * re-raises it as this service's own account-data change event.
 */
using System;
using System.Collections;
using System.Linq;
using Sysavan.Domain;
using Sysavan.Domain.Enums;
using Sysavan.WebApi;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Startup.GameData;
using Sysavan.Services.Models.Startup;
using UnityEngine;
using Sysavan.Core.Securtiy;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Account;
using Sysavan.Services.Models.Account;

namespace Sysavan.Services
{
    /// <summary>
    /// Holds no account state of its own apart from isFirstRun; account details and friends are
    /// read from and written to the startup service's game data, so any change made here is visible
    /// to every other reader of that game data.
    /// </summary>
    public class AccountService : IAccountService
    {
        #region Dependencies

        /// <summary>
        /// Injected collaborators, assigned once in the constructor; the startup service owns the
        /// cached game data that the methods mutate.
        /// </summary>
        private readonly IAccountApi _accountApi;
        private readonly AppSettings _appSettings;
        private readonly ICryptographyService _cryptographyService;
        private readonly InternetReachabilityChecker _internetReachabilityChecker;
        private readonly IServiceResponseHandler _serviceResponseHandler;
        private readonly IStartupService _startupService;
        private readonly IUserTokenService _userTokenService;

        #endregion Dependencies

        #region Constructors

        public AccountService(
            IAccountApi accountApi,
            ICryptographyService cryptographyService,
            IServiceResponseHandler serviceResponseHandler,
            AppSettings appSettings,
            IStartupService startupService,
            InternetReachabilityChecker internetReachabilityChecker,
            IUserTokenService userTokenService)
        {
            _accountApi = accountApi;
            _cryptographyService = cryptographyService;
            _serviceResponseHandler = serviceResponseHandler;
            _appSettings = appSettings;
            _startupService = startupService;
            _internetReachabilityChecker = internetReachabilityChecker;
            _userTokenService = userTokenService;

            // Subscribing here is what makes dataChanged fire whenever the startup service
            // replaces its game data, so the relay works from construction on.
            _startupService.gameDataChanged += StartupService_GameDataChanged;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Returns null while the startup service has no game data loaded; many members below
        /// dereference it without a check, so they assume game data is loaded.
        /// </summary>
        public AccountDetailsServiceModel data => _startupService.gameData?.accountDetails;

        /// <summary>
        /// Set to true by Create when the server returns a new account payload; nothing in this
        /// class resets it.
        /// </summary>
        public bool isFirstRun { get; set; }

        /// <summary>
        /// Reads data.id directly, so it throws if no game data has been loaded yet.
        /// </summary>
        public long userId => data.id;

        #endregion Properties

        #region Events

        /// <summary>
        /// Raised with the previous account details (null if there was no previous game data) and
        /// the account details currently read through the startup service.
        /// </summary>
        public event Action<AccountDetailsServiceModel, AccountDetailsServiceModel> dataChanged;

        #endregion Events

        #region Methods

        /// <summary>
        /// Only the id goes to the API; the friend added to the local list is built entirely from
        /// the server's payload.
        /// </summary>
        public IEnumerator AddFriend(long id, string displayName, int level, int score, string avatarPartIds, Action<ServiceResponse<FriendServiceModel>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<FriendServiceModel>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _accountApi.AddFriend(id, (HttpResponse<WebApi.Models.Startup.GameData.FriendApiModel> apiResponse) =>
             {
                 FriendServiceModel serviceModel = null;

                 if (apiResponse.isSucceeded)
                 {
                     serviceModel = new FriendServiceModel()
                     {
                         avatarPartIds = apiResponse.payload.avatarPartIds,
                         displayName = apiResponse.payload.displayName,
                         id = apiResponse.payload.id,
                         level = apiResponse.payload.level,
                         score = apiResponse.payload.score
                     };

                     // Appended only on success, so the local friend list never holds an entry the
                     // server rejected.
                     _startupService.gameData.friends.Add(serviceModel);
                 }

                 callback(_serviceResponseHandler.Handle(apiResponse, serviceModel));
             });
        }

        public IEnumerator ChangeDisplayName(string displayName, Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _accountApi.ChangeDisplayName(displayName, (apiResponse) =>
             {
                 if (apiResponse.isSucceeded)
                 {
                     // The cached name is changed only after the server accepts it, keeping the
                     // local copy consistent with the server.
                     data.displayName = displayName;
                 }

                 callback(_serviceResponseHandler.Handle(apiResponse));
             });
        }

        public IEnumerator ChangeEmail(string email, Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _accountApi.ChangeEmail(email, (apiResponse) =>
             {
                 callback(_serviceResponseHandler.Handle(apiResponse));
             });
        }

        public IEnumerator ChangePassword(string oldPassword, string newPassword, Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            // Both passwords travel together so the server can verify the old one before changing
            // it.
            var input = new PasswordApiInput()
            {
                newPassword = newPassword,
                oldPassword = oldPassword
            };

            yield return _accountApi.ChangePassword(input, (apiResponse) =>
             {
                 callback(_serviceResponseHandler.Handle(apiResponse));
             });
        }

        public IEnumerator CompleteTutorial(Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _accountApi.CompleteTutorial((apiResponse) =>
             {
                 if (apiResponse.isSucceeded)
                 {
                     data.isTutorialCompleted = true;
                 }

                 callback(_serviceResponseHandler.Handle(apiResponse));
             });
        }

        /// <summary>
        /// Identifies the device with the encrypted device identifier, the same form used by both
        /// Login overloads.
        /// </summary>
        public IEnumerator Create(Action<ServiceResponse<CreateServiceOutput>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<CreateServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }

            var encryptedDeviceId = GetEncryptedDeviceId();

            yield return _accountApi.Create(encryptedDeviceId, true, (apiResponse) =>
             {
                 CreateServiceOutput serviceOutput = null;

                 // The payload being present, not the success flag, decides whether output is
                 // built and the first-run flag set.
                 if (apiResponse.payload != null)
                 {
                     serviceOutput = new CreateServiceOutput()
                     {
                         password = apiResponse.payload.password,
                         userId = apiResponse.payload.userId
                     };

                     isFirstRun = true;
                 }

                 callback(_serviceResponseHandler.Handle(apiResponse, serviceOutput));
             });
        }

        public IEnumerator EnableChat(bool chatEnabled, Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _accountApi.EnableChat(chatEnabled, (apiResponse) =>
             {
                 if (apiResponse.isSucceeded)
                 {
                     data.chatEnabled = chatEnabled;
                 }

                 callback(_serviceResponseHandler.Handle(apiResponse));
             });
        }

        public IEnumerator GetAccountsByDeviceId(Action<ServiceResponse<AccountsByDeviceIdServiceOutput[]>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<AccountsByDeviceIdServiceOutput[]>().MarkAsUnreachableInternet());
                yield break;
            }

            // Unlike Create and Login, this call sends the raw device identifier rather than the
            // encrypted one.
            var deviceId = SystemInfo.deviceUniqueIdentifier;

            yield return _accountApi.GetAccountsByDeviceId(deviceId, (apiResponse) =>
             {
                 AccountsByDeviceIdServiceOutput[] serviceOutput = null;

                 if (apiResponse.payload != null)
                 {
                     // Maps each API item to a service model; the resulting array keeps the
                     // server's order and may be empty.
                     serviceOutput = apiResponse.payload.Select(item => new AccountsByDeviceIdServiceOutput()
                     {
                         avatarPartIds = item.avatarPartIds,
                         displayName = item.displayName,
                         level = item.level,
                         score = item.score,
                         userId = item.userId
                     }).ToArray();
                 }

                 callback(_serviceResponseHandler.Handle(apiResponse, serviceOutput));
             });
        }

        /// <summary>
        /// The discount depends only on a VIP expiration date being present, so a past date still
        /// discounts until UpdateVipExpirationDate clears it.
        /// </summary>
        public int GetExtraTimeHelpCost()
        {
            var defaultValue = _startupService.gameData.settings.extraTimeHelpCost;

            if (data.vipExpirationDate != null)
            {
                // The cast truncates toward zero: a default cost of 10 becomes 7.5 and then 7, and
                // a cost of 1 becomes 0.
                return (int)(defaultValue * 0.75f);
            }

            return defaultValue;
        }

        /// <summary>
        /// Uses the same VIP rule and truncating 75 percent discount as GetExtraTimeHelpCost, for
        /// example 30 becomes 22.
        /// </summary>
        public int GetHintHelpCost()
        {
            var defaultValue = _startupService.gameData.settings.hintHelpCost;
            if (data.vipExpirationDate != null)
            {
                return (int)(defaultValue * 0.75f);
            }

            return defaultValue;
        }

        public IEnumerator GetInviteCode(Action<ServiceResponse<InviteCodeServiceOutput>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<InviteCodeServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _accountApi.GetInviteCode((apiResponse) =>
            {
                InviteCodeServiceOutput serviceOutput = null;

                if (apiResponse.payload != null)
                {
                    serviceOutput = new InviteCodeServiceOutput()
                    {
                        code = apiResponse.payload.code
                    };
                }

                callback(_serviceResponseHandler.Handle(apiResponse, serviceOutput));
            });
        }

        /// <summary>
        /// The raw device identifier together with the user id lets the server return the stored
        /// password for an account previously found through GetAccountsByDeviceId.
        /// </summary>
        public IEnumerator GetPasswordByDeviceId(long userId, Action<ServiceResponse<PasswordByDeviceIdServiceOutput>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<PasswordByDeviceIdServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }

            var input = new PasswordByDeviceIdApiInput()
            {
                deviceId = SystemInfo.deviceUniqueIdentifier,
                userId = userId
            };

            yield return _accountApi.GetPasswordByDeviceId(input, (apiResponse) =>
             {
                 PasswordByDeviceIdServiceOutput serviceOutput = null;

                 if (apiResponse.payload != null)
                 {
                     serviceOutput = new PasswordByDeviceIdServiceOutput()
                     {
                         password = apiResponse.payload.password
                     };
                 }

                 callback(_serviceResponseHandler.Handle(apiResponse, serviceOutput));
             });
        }

        public IEnumerator LogError(string message, string stackTrace, LogType type, System.Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            var input = new LogErrorApiInput()
            {
                message = message,
                stackTrace = stackTrace,
                type = type.ToString()
            };

            yield return _accountApi.LogError(input, (apiResponse) =>
             {
                 callback(_serviceResponseHandler.Handle(apiResponse));
             });
        }

        /// <summary>
        /// Logs in by user id; the email field of the input stays unset, and the private Login
        /// overload performs the request.
        /// </summary>
        public IEnumerator Login(long userId, string password, System.Action<ServiceResponse<OAuthTokens>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<OAuthTokens>().MarkAsUnreachableInternet());
                yield break;
            }

            // The market module id and app version go to the API as platform and platform version
            // in the private Login overload.
            var loginServiceInput = new LoginServiceInput()
            {
                encryptedDeviceId = GetEncryptedDeviceId(),
                password = password,
                marketId = _appSettings.marketModule.id,
                userId = userId,
                version = _appSettings.version
            };

            yield return Login(loginServiceInput, callback);
        }

        /// <summary>
        /// Logs in by email; the user id field of the input stays at its default.
        /// </summary>
        public IEnumerator Login(string email, string password, Action<ServiceResponse<OAuthTokens>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<OAuthTokens>().MarkAsUnreachableInternet());
                yield break;
            }

            var loginServiceInput = new LoginServiceInput()
            {
                encryptedDeviceId = GetEncryptedDeviceId(),
                password = password,
                marketId = _appSettings.marketModule.id,
                email = email,
                version = _appSettings.version
            };

            yield return Login(loginServiceInput, callback);
        }

        public IEnumerator RedeemInviterCode(string code, Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _accountApi.RedeemInviterCode(code, (apiResponse) =>
             {
                 if (apiResponse.isSucceeded)
                 {
                     // Only the local balance is raised here, by the reward amount from the game
                     // settings, after the server accepts the code.
                     data.coins += _startupService.gameData.settings.inviteCoinsReward;
                 }

                 callback(_serviceResponseHandler.Handle(apiResponse));
             });
        }

        public IEnumerator RefreshTokens(Action<ServiceResponse<OAuthTokens>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<OAuthTokens>().MarkAsUnreachableInternet());
                yield break;
            }

            // Reads the stored refresh token, so tokens must already have been set by a login or
            // an earlier refresh.
            var input = new RefreshTokensApiInput()
            {
                platform = _appSettings.marketModule.id,
                refreshToken = _userTokenService.tokens.refreshToken,
                platformVersion = _appSettings.version
            };

            yield return _accountApi.RefreshTokens(input, (apiResponse) =>
             {
                 if (apiResponse.payload != null)
                 {
                     // Stamps the new tokens with the current server time so later expiry checks
                     // compare against the server clock.
                     _userTokenService.Set(apiResponse.payload.accessToken, apiResponse.payload.refreshToken, ServerTime.now, apiResponse.payload.expire);
                 }

                 // The callback always receives the stored tokens, so on a failed refresh it gets
                 // the tokens held before the call.
                 callback(_serviceResponseHandler.Handle(apiResponse, _userTokenService.tokens));
             });
        }

        public IEnumerator RemoveFriend(long userId, Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _accountApi.RemoveFriend(userId, (apiResponse) =>
             {
                 if (apiResponse.isSucceeded)
                 {
                     // Find returns null when the friend is not cached, and List.Remove then just
                     // returns false, so a missing friend is not an error locally.
                     var friendToRemove = _startupService.gameData.friends.Find(friend => friend.id == userId);
                     _startupService.gameData.friends.Remove(friendToRemove);
                 }

                 callback(_serviceResponseHandler.Handle(apiResponse));
             });
        }

        public IEnumerator ResetPassword(string email, Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _accountApi.ResetPassword(email, (apiResponse) =>
             {
                 callback(_serviceResponseHandler.Handle(apiResponse));
             });
        }

        public IEnumerator SendEmailConfirmationCode(Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _accountApi.SendEmailConfirmationCode((apiResponse) =>
             {
                 callback(_serviceResponseHandler.Handle(apiResponse));
             });
        }

        public IEnumerator SetAvatar(int avatarPartId, Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _accountApi.SetAvatar(avatarPartId, (apiResponse) =>
             {
                 if (apiResponse.isSucceeded)
                 {
                     // The local avatar string changes only after the server accepts the part; an
                     // out-of-range id throws inside this callback.
                     UpdateAvatarPartIds(avatarPartId);
                 }

                 callback(_serviceResponseHandler.Handle(apiResponse));
             });
        }

        public IEnumerator SetEmailAndPassword(string email, string password, System.Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            var input = new EmailAndPasswordApiInput()
            {
                email = email,
                password = password
            };

            yield return _accountApi.SetEmailAndPassword(input, (apiResponse) =>
             {
                 callback(_serviceResponseHandler.Handle(apiResponse));
             });
        }

        public IEnumerator SetExperienceAccelerator(int experienceAcceleratorId, Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _accountApi.SetExperienceAccelerator(experienceAcceleratorId, (apiResponse) =>
             {
                 callback(_serviceResponseHandler.Handle(apiResponse));
             });
        }

        public IEnumerator SetFriendlyGameState(FriendlyGameRequest value, Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _accountApi.SetFriendlyGameState(value, (apiResponse) =>
             {
                 callback(_serviceResponseHandler.Handle(apiResponse));
             });
        }

        public IEnumerator SetNotificationState(bool notificationEnabled, Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _accountApi.SetNotificationState(notificationEnabled, (apiResponse)=> 
            {
                callback(_serviceResponseHandler.Handle(apiResponse));
            });
        }

        public IEnumerator SetNotificationToken(string token, Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _accountApi.SetNotificationToken(token, (apiResponse) =>
            {
                callback(_serviceResponseHandler.Handle(apiResponse));
            });
        }

        /// <summary>
        /// Clears the VIP date once it is not after the current server time, which ends the
        /// discount in the help cost methods; it does nothing when no game data is loaded.
        /// </summary>
        public void UpdateVipExpirationDate()
        {
            if (data == null)
            {
                return;
            }

            if (data.vipExpirationDate > ServerTime.now)
            {
                return;
            }

            data.vipExpirationDate = null;
        }

        /// <summary>
        /// Classifies the stored tokens in order: none stored gives TokensNotFound; an empty access
        /// token gives TokensNotValid if a refresh token exists, since a refresh can recover it, or
        /// TokensNotFound if not; tokens that Expired reports as expired for the current server
        /// time and threshold give TokensNotValid; anything else is Valid.
        /// </summary>
        public OAuthTokensValidationResult ValidateTokens(int expireThreshold)
        {
            if (_userTokenService.tokens == null)
            {
                return OAuthTokensValidationResult.TokensNotFound;
            }

            if (string.IsNullOrEmpty(_userTokenService.tokens.accessToken))
            {
                return string.IsNullOrEmpty(_userTokenService.tokens.refreshToken)
                    ? OAuthTokensValidationResult.TokensNotFound
                    : OAuthTokensValidationResult.TokensNotValid;
            }

            if (_userTokenService.tokens.Expired(ServerTime.now, expireThreshold))
            {
                return OAuthTokensValidationResult.TokensNotValid;
            }

            return OAuthTokensValidationResult.Valid;
        }

        /// <summary>
        /// Encrypts the Unity device identifier with a fixed key string through the cryptography
        /// service; Create and both Login overloads send this value.
        /// </summary>
        private string GetEncryptedDeviceId()
        {
            return _cryptographyService.Encrypt(SystemInfo.deviceUniqueIdentifier, "ENCRYPTION_PASSWORD_PLACEHOLDER");
        }

        /// <summary>
        /// Shared body of both public Login overloads; it repeats the reachability check, so it can
        /// be called on its own without a prior check.
        /// </summary>
        private IEnumerator Login(LoginServiceInput input, Action<ServiceResponse<OAuthTokens>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<OAuthTokens>().MarkAsUnreachableInternet());
                yield break;
            }

            var loginApiInput = new LoginApiInput()
            {
                email = input.email,
                encryptedDeviceId = input.encryptedDeviceId,
                password = input.password,
                platform = input.marketId,
                userId = input.userId,
                platformVersion = input.version
            };

            yield return _accountApi.Login(loginApiInput, (apiResponse) =>
             {
                 OAuthTokens tokens = null;

                 // Tokens are stored before the callback runs, so a caller can call ValidateTokens
                 // or RefreshTokens from inside the callback.
                 if (apiResponse.payload != null)
                 {
                     _userTokenService.Set(apiResponse.payload.accessToken, apiResponse.payload.refreshToken, ServerTime.now, apiResponse.payload.expire);
                     tokens = _userTokenService.tokens;
                 }

                 callback(_serviceResponseHandler.Handle(apiResponse, tokens));
             });
        }

        private void StartupService_GameDataChanged(GameDataServiceOutput oldValue, GameDataServiceOutput newValue)
        {
            // Passes the current account details read through the startup service rather than the
            // new argument.
            dataChanged?.Invoke(oldValue?.accountDetails, data);
        }

        /// <summary>
        /// Replaces the part that falls in the same block of 1000 ids as the new part, in the
        /// dash-separated list of part ids, with the new part.
        /// </summary>
        private void UpdateAvatarPartIds(int avatarPartId)
        {
            const int avatarTypesCount = 8;
            const int avatarTypeRange = 1000;
            const int avatarPartIdsFirstItem = 999;
            // Eight blocks of 1000 starting after 999 give a last valid id of 999 + 8 * 1000 =
            // 8999, so valid ids run from 1000 to 8999.
            const int avatarPartIdsLastItem = avatarPartIdsFirstItem + avatarTypesCount * avatarTypeRange;

            if (avatarPartId > avatarPartIdsLastItem || avatarPartId <= avatarPartIdsFirstItem)
            {
                throw new Exception("invalid AvatarPartId");
            }

            // int.Parse throws on any piece that is not an integer, including the single empty
            // piece produced when the string is empty.
            var avatarPartIds = data.avatarPartIds.Split('-')
                .Select(item => int.Parse(item))
                .ToList();

            // The loop starts each block at 1000, 2000 and so on up to 8000; for id 3005 only the
            // block from 3000 to 3999 matches, after which the loop stops.
            for (int avatarType = avatarPartIdsFirstItem + 1; avatarType <= avatarPartIdsLastItem; avatarType += avatarTypeRange)
            {
                if (avatarType <= avatarPartId && avatarType + avatarTypeRange > avatarPartId)
                {
                    // Picks the first cached part in the matching block; with parts 1002-3001-5004
                    // and new id 3005 it finds 3001.
                    int? matchedWithAvatarPartId = avatarPartIds.FirstOrDefault(part => part >= avatarType && part < avatarType + avatarTypeRange);

                    if (matchedWithAvatarPartId == null)
                    {
                        break;
                    }

                    avatarPartIds.Remove(matchedWithAvatarPartId.Value);
                    break;
                }
            }

            // The new part is appended at the end, so the example becomes "1002-5004-3005" and the
            // order of parts changes.
            avatarPartIds.Add(avatarPartId);
            data.avatarPartIds = string.Join("-", avatarPartIds);
        }

        #endregion Methods
    }
}
