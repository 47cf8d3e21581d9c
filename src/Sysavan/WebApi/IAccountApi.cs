/*
 * Declares the account endpoints of the web API as coroutine-style calls. Each method returns an
 * IEnumerator for the caller to run, and the outcome arrives through the callback instead of a
 * return value. Calls that yield data pass an HttpResponse carrying a payload type, and the rest
 * get a bare HttpResponse. Simple requests take plain ids, flags or strings, while login, password
 * and token refresh take input model objects. No call order is enforced by these declarations.
 */
using System.Collections;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Account;
using Sysavan.WebApi.Models.Startup.GameData;

namespace Sysavan.WebApi
{
    public interface IAccountApi
    {
        /// <summary>
        /// Friend calls are keyed by the other user's numeric id; adding returns the friend's
        /// model, and RemoveFriend returns no payload.
        /// </summary>
        IEnumerator AddFriend(long userId, System.Action<HttpResponse<FriendApiModel>> callback);
        IEnumerator ChangeDisplayName(string displayName, System.Action<HttpResponse> callback);
        IEnumerator ChangeEmail(string email, System.Action<HttpResponse> callback);
        IEnumerator ChangePassword(PasswordApiInput input, System.Action<HttpResponse> callback);
        IEnumerator CompleteTutorial(System.Action<HttpResponse> callback);
        /// <summary>
        /// Takes the device id already encrypted by the caller, whereas GetAccountsByDeviceId takes
        /// a plain deviceId.
        /// </summary>
        IEnumerator Create(string encryptedDeviceId, bool supportTutorial, System.Action<HttpResponse<CreateApiOutput>> callback);
        IEnumerator EnableChat(bool chatEnabled, System.Action<HttpResponse> callback);
        IEnumerator GetAccountsByDeviceId(string deviceId, System.Action<HttpResponse<AccountsByDeviceIdApiOutput[]>> callback);
        IEnumerator GetInviteCode(System.Action<HttpResponse<InviteCodeApiOutput>> callback);
        IEnumerator GetPasswordByDeviceId(PasswordByDeviceIdApiInput input, System.Action<HttpResponse<PasswordByDeviceIdApiOutput>> callback);
        IEnumerator LogError(LogErrorApiInput input, System.Action<HttpResponse> callback);
        IEnumerator Login(LoginApiInput input, System.Action<HttpResponse<LoginApiOutput>> callback);
        IEnumerator RedeemInviterCode(string code, System.Action<HttpResponse> callback);
        IEnumerator RefreshTokens(RefreshTokensApiInput input, System.Action<HttpResponse<RefreshTokensApiOutput>> callback);
        IEnumerator RemoveFriend(long userId, System.Action<HttpResponse> callback);
        IEnumerator ResetPassword(string email, System.Action<HttpResponse> callback);
        IEnumerator SendEmailConfirmationCode(System.Action<HttpResponse> callback);
        IEnumerator SetAvatar(int avatarPartId, System.Action<HttpResponse> callback);
        IEnumerator SetEmailAndPassword(EmailAndPasswordApiInput input, System.Action<HttpResponse> callback);
        IEnumerator SetExperienceAccelerator(int experienceAcceleratorId, System.Action<HttpResponse> callback);
        IEnumerator SetFriendlyGameState(FriendlyGameRequest value, System.Action<HttpResponse> callback);
        IEnumerator SetNotificationState(bool notificationEnabled, System.Action<HttpResponse> callback);
        IEnumerator SetNotificationToken(string notificationToken, System.Action<HttpResponse> callback);
    }
}
