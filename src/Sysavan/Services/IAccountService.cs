/*
 * Declares the account operations the rest of the program calls through: reading the held account
 * details and user id, signing in and refreshing tokens, changing profile and contact data,
 * managing friends, and settings such as avatar, notifications and chat. Most members return
 * IEnumerator and hand their outcome to a callback that takes a ServiceResponse, so a caller runs
 * them as iterators and reads the result in the callback, not from a return value. The few
 * synchronous members return their value directly.
 */
using Sysavan.Domain;
using Sysavan.Domain.Enums;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Account;
using Sysavan.Services.Models.Startup.GameData;
using System;
using System.Collections;
using UnityEngine;

namespace Sysavan.Services
{
    public interface IAccountService
    {
        AccountDetailsServiceModel data { get; }
        bool isFirstRun { get; set; }
        long userId { get; }

        event Action<AccountDetailsServiceModel, AccountDetailsServiceModel> dataChanged;

        IEnumerator AddFriend(long id, string displayName, int level, int score, string avatarPartIds, Action<ServiceResponse<FriendServiceModel>> callback);
        IEnumerator ChangeDisplayName(string displayName, Action<ServiceResponse> callback);
        IEnumerator ChangeEmail(string email, Action<ServiceResponse> callback);
        IEnumerator ChangePassword(string oldPassword, string newPassword, Action<ServiceResponse> callback);
        IEnumerator CompleteTutorial(Action<ServiceResponse> callback);
        IEnumerator Create(Action<ServiceResponse<CreateServiceOutput>> callback);
        IEnumerator EnableChat(bool chatEnabled, Action<ServiceResponse> callback);
        IEnumerator GetAccountsByDeviceId(Action<ServiceResponse<AccountsByDeviceIdServiceOutput[]>> callback);
        /// <summary>
        /// GetExtraTimeHelpCost and GetHintHelpCost are plain synchronous calls, so a caller gets
        /// the cost at once, without a callback.
        /// </summary>
        int GetExtraTimeHelpCost();
        int GetHintHelpCost();
        IEnumerator GetInviteCode(Action<ServiceResponse<InviteCodeServiceOutput>> callback);
        IEnumerator GetPasswordByDeviceId(long userId, Action<ServiceResponse<PasswordByDeviceIdServiceOutput>> callback);
        IEnumerator LogError(string message, string stackTrace, LogType type, Action<ServiceResponse> callback);
        /// <summary>
        /// There are two Login overloads: this one signs in by numeric user id and the next one by
        /// email. Both deliver OAuthTokens through the callback.
        /// </summary>
        IEnumerator Login(long userId, string password, Action<ServiceResponse<OAuthTokens>> callback);
        IEnumerator Login(string email, string password, Action<ServiceResponse<OAuthTokens>> callback);
        IEnumerator RedeemInviterCode(string code, Action<ServiceResponse> callback);
        IEnumerator RefreshTokens(Action<ServiceResponse<OAuthTokens>> callback);
        IEnumerator RemoveFriend(long userId, Action<ServiceResponse> callback);
        IEnumerator ResetPassword(string email, Action<ServiceResponse> callback);
        IEnumerator SendEmailConfirmationCode(Action<ServiceResponse> callback);
        IEnumerator SetAvatar(int avatarPartId, Action<ServiceResponse> callback);
        IEnumerator SetEmailAndPassword(string email, string password, Action<ServiceResponse> callback);
        IEnumerator SetExperienceAccelerator(int experienceAcceleratorId, Action<ServiceResponse> callback);
        IEnumerator SetFriendlyGameState(FriendlyGameRequest value, Action<ServiceResponse> callback);
        IEnumerator SetNotificationState(bool notificationEnabled, Action<ServiceResponse> callback);
        IEnumerator SetNotificationToken(string notificationToken, Action<ServiceResponse> callback);
        void UpdateVipExpirationDate();
        /// <summary>
        /// Unlike RefreshTokens, this checks the held tokens synchronously against a threshold that
        /// the caller passes, and returns the result directly.
        /// </summary>
        OAuthTokensValidationResult ValidateTokens(int expireThreshold);
    }
}
