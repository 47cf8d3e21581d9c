/*
 * Wraps the server's account endpoints as Unity coroutines. Each method builds a GET or a POST
 * under "Account/" through the URL service, with its arguments either in a JSON body or in query
 * pairs. It then yields until UnityWebRequest finishes and passes the response handler's result to
 * the callback. Nineteen of the twenty-three calls store the request with the pending-request
 * service before sending and call DeleteIfRequestSucceeded afterwards; GetAccountsByDeviceId,
 * GetInviteCode, GetPasswordByDeviceId and Login do not. No method body runs until the returned
 * enumerator is first advanced, for example by StartCoroutine.
 */
using System;
using System.Collections;
using Sysavan.Core.Json;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Account;
using Sysavan.WebApi.Models.Startup.GameData;
using UnityEngine.Networking;

namespace Sysavan.WebApi
{
/// <summary>
/// The instance holds only the five injected services; each coroutine keeps its own request in a
/// local variable, so calls share no per-request state here.
/// </summary>
public class AccountApi : IAccountApi
{
    readonly IHttpRequest _httpRequest;
    readonly IHttpResponseHandler _httpResponseHandler;
    readonly IJsonService _jsonService;
    /// <summary>
    /// Used around the send in every tracked call: Store before SendWebRequest,
    /// DeleteIfRequestSucceeded after it completes. What gets removed is decided inside that
    /// service.
    /// </summary>
    readonly IPendingRequestService _pendingRequestService;
    readonly IUrlService _urlService;

    /// <summary>
    /// Only assigns the services. None is checked here, so a null one fails at its first use inside
    /// a call rather than at construction.
    /// </summary>
    public AccountApi(
        IHttpRequest httpRequest,
        IUrlService urlService,
        IJsonService jsonService,
        IHttpResponseHandler httpResponseHandler,
        IPendingRequestService pendingRequestService)
    {
        _httpRequest = httpRequest;
        _urlService = urlService;
        _jsonService = jsonService;
        _httpResponseHandler = httpResponseHandler;
        _pendingRequestService = pendingRequestService;
    }

    /// <summary>
    /// Posts the friend's user id inside FriendApiInput and returns the result typed as
    /// FriendApiModel.
    /// </summary>
    public IEnumerator AddFriend(long userId, Action<HttpResponse<FriendApiModel>> callback)
    {
        string json = _jsonService.Serialize(new FriendApiInput { userId = userId });

        UnityWebRequest request = _httpRequest.Post(
            _urlService.CreateUrl("Account/AddFriend"),
            json);

        // Stored before sending, so the request is recorded even if the coroutine is stopped
        // during the yield and never reaches the delete step.
        _pendingRequestService.Store(request);
        // Suspends the coroutine until UnityWebRequest reports the operation done, whether the
        // transfer worked or not; everything below runs only after that.
        yield return request.SendWebRequest();
        // Runs before the callback, so by the time the callback sees the response, the pending
        // store has already been updated for this request.
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        // The callback gets whatever the handler builds from the finished request; this class does
        // no status checking of its own.
        callback(_httpResponseHandler.Handle<FriendApiModel>(request));
    }

    public IEnumerator ChangeDisplayName(string displayName, Action<HttpResponse> callback)
    {
        // Wraps the name in DisplayNameApiInput as given; no length or content check is made on
        // this side.
        string json = _jsonService.Serialize(new DisplayNameApiInput { displayName = displayName });

        UnityWebRequest request = _httpRequest.Post(
            _urlService.CreateUrl("Account/ChangeDisplayName"),
            json);

        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle(request));
    }

    public IEnumerator ChangeEmail(string email, Action<HttpResponse> callback)
    {
        string json = _jsonService.Serialize(new EmailApiInput { email = email });

        UnityWebRequest request = _httpRequest.Post(
            _urlService.CreateUrl("Account/ChangeEmail"),
            json);

        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle(request));
    }

    public IEnumerator ChangePassword(PasswordApiInput input, Action<HttpResponse> callback)
    {
        // Serializes the caller's PasswordApiInput directly instead of building a body here,
        // unlike ChangeDisplayName and ChangeEmail.
        string json = _jsonService.Serialize(input);

        UnityWebRequest request = _httpRequest.Post(
            _urlService.CreateUrl("Account/ChangePassword"),
            json);

        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle(request));
    }

    public IEnumerator CompleteTutorial(Action<HttpResponse> callback)
    {
        // A GET with no query values, yet it is still stored and cleared like the POST calls.
        UnityWebRequest request = _httpRequest.Get(_urlService.CreateUrl("Account/CompleteTutorial"));
        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle(request));
    }

    /// <summary>
    /// Sends the encrypted device id and the tutorial flag exactly as passed in; no encryption
    /// happens in this method. The typed result is CreateApiOutput.
    /// </summary>
    public IEnumerator Create(
        string encryptedDeviceId,
        bool supportTutorial,
        Action<HttpResponse<CreateApiOutput>> callback)
    {
        string json = _jsonService.Serialize(new CreateApiInput
        {
            encryptedDeviceId = encryptedDeviceId,
            supportTutorial = supportTutorial
        });

        UnityWebRequest request = _httpRequest.Post(_urlService.CreateUrl("Account/Create"), json);
        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle<CreateApiOutput>(request));
    }

    public IEnumerator EnableChat(bool chatEnabled, Action<HttpResponse> callback)
    {
        string json = _jsonService.Serialize(new EnableChatApiInput
        {
            chatEnabled = chatEnabled,
        });

        UnityWebRequest request = _httpRequest.Post(_urlService.CreateUrl("Account/EnableChat"), json);

        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle(request));
    }

    public IEnumerator GetAccountsByDeviceId(
        string deviceId,
        Action<HttpResponse<AccountsByDeviceIdApiOutput[]>> callback)
    {
        // The device id travels in the query string as the deviceId pair rather than in a body,
        // and the result is typed as an array.
        UnityWebRequest request = _httpRequest.Get(
            _urlService.CreateUrl("Account/GetAccountsByDeviceId"),
            "deviceId", deviceId);
        // Unlike most calls here, this request is never stored with the pending-request service,
        // so an interrupted lookup leaves nothing behind.
        yield return request.SendWebRequest();

        callback(_httpResponseHandler.Handle<AccountsByDeviceIdApiOutput[]>(request));
    }

    public IEnumerator GetInviteCode(Action<HttpResponse<InviteCodeApiOutput>> callback)
    {
        UnityWebRequest request = _httpRequest.Get(_urlService.CreateUrl("Account/GetInviteCode"));
        yield return request.SendWebRequest();

        callback(_httpResponseHandler.Handle<InviteCodeApiOutput>(request));
    }

    public IEnumerator GetPasswordByDeviceId(
        PasswordByDeviceIdApiInput input,
        Action<HttpResponse<PasswordByDeviceIdApiOutput>> callback)
    {
        // Builds the query from name, value pairs: deviceId as given and userId turned into text
        // with ToString, so a userId of 42 is sent as "42".
        UnityWebRequest request = _httpRequest.Get(
            _urlService.CreateUrl("Account/GetPasswordByDeviceId"),
            "deviceId", input.deviceId,
            "userId", input.userId.ToString());

        yield return request.SendWebRequest();

        callback(_httpResponseHandler.Handle<PasswordByDeviceIdApiOutput>(request));
    }

    public IEnumerator LogError(LogErrorApiInput input, Action<HttpResponse> callback)
    {
        // Serializes the caller's LogErrorApiInput unchanged and tracks it like the other POST
        // calls.
        string json = _jsonService.Serialize(input);

        UnityWebRequest request = _httpRequest.Post(
            _urlService.CreateUrl("Account/LogError"),
            json);

        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle(request));
    }

    public IEnumerator Login(LoginApiInput input, Action<HttpResponse<LoginApiOutput>> callback)
    {
        string json = _jsonService.Serialize(input);

        // The only POST in this class that skips the pending-request service; the request is sent
        // and handled with no Store or delete around it.
        UnityWebRequest request = _httpRequest.Post(_urlService.CreateUrl("Account/Login"), json);
        yield return request.SendWebRequest();

        callback(_httpResponseHandler.Handle<LoginApiOutput>(request));
    }

    public IEnumerator RedeemInviterCode(string code, Action<HttpResponse> callback)
    {
        string json = _jsonService.Serialize(new CodeApiInput { code = code });

        UnityWebRequest request = _httpRequest.Post(
            _urlService.CreateUrl("Account/RedeemInviterCode"),
            json);

        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle(request));
    }

    /// <summary>
    /// Tracked around the send like the other writes; the typed result is RefreshTokensApiOutput.
    /// </summary>
    public IEnumerator RefreshTokens(
        RefreshTokensApiInput input,
        Action<HttpResponse<RefreshTokensApiOutput>> callback)
    {
        string json = _jsonService.Serialize(input);

        UnityWebRequest request = _httpRequest.Post(
            _urlService.CreateUrl("Account/RefreshTokens"),
            json);

        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle<RefreshTokensApiOutput>(request));
    }

    public IEnumerator RemoveFriend(long userId, Action<HttpResponse> callback)
    {
        // Reuses FriendApiInput from AddFriend, but this call returns the untyped HttpResponse
        // instead of a FriendApiModel.
        string json = _jsonService.Serialize(new FriendApiInput { userId = userId });

        UnityWebRequest request = _httpRequest.Post(
            _urlService.CreateUrl("Account/RemoveFriend"),
            json);

        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle(request));
    }

    public IEnumerator ResetPassword(string email, Action<HttpResponse> callback)
    {
        // Reuses EmailApiInput, the same body shape that ChangeEmail sends.
        string json = _jsonService.Serialize(new EmailApiInput { email = email });

        UnityWebRequest request = _httpRequest.Post(_urlService.CreateUrl("Account/ResetPassword"), json);

        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle(request));
    }

    public IEnumerator SendEmailConfirmationCode(Action<HttpResponse> callback)
    {
        // A GET with no parameters that is still stored and cleared through the pending-request
        // service.
        UnityWebRequest request = _httpRequest.Get(
            _urlService.CreateUrl("Account/SendEmailConfirmationCode"));

        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle(request));
    }

    public IEnumerator SetAvatar(int avatarPartId, Action<HttpResponse> callback)
    {
        string json = _jsonService.Serialize(new AvatarApiInput { avatarPartId = avatarPartId });

        UnityWebRequest request = _httpRequest.Post(_urlService.CreateUrl("Account/SetAvatar"), json);

        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle(request));
    }

    public IEnumerator SetEmailAndPassword(EmailAndPasswordApiInput input, Action<HttpResponse> callback)
    {
        string json = _jsonService.Serialize(input);

        UnityWebRequest request = _httpRequest.Post(
            _urlService.CreateUrl("Account/SetEmailAndPassword"),
            json);

        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle(request));
    }

    public IEnumerator SetExperienceAccelerator(int experienceAcceleratorId, Action<HttpResponse> callback)
    {
        string json = _jsonService.Serialize(new ExperienceAcceleratorApiInput
        {
            experienceAcceleratorId = experienceAcceleratorId
        });

        UnityWebRequest request = _httpRequest.Post(
            _urlService.CreateUrl("Account/SetExperienceAccelerator"),
            json);

        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle(request));
    }

    public IEnumerator SetFriendlyGameState(FriendlyGameRequest value, Action<HttpResponse> callback)
    {
        // Places the FriendlyGameRequest value under the friendlyGameRequest field of
        // FriendlyGameStateApiInput; how that value is written out is left to the JSON service.
        string json = _jsonService.Serialize(new FriendlyGameStateApiInput
        {
            friendlyGameRequest = value
        });

        UnityWebRequest request = _httpRequest.Post(
            _urlService.CreateUrl("Account/SetFriendlyGameState"),
            json);

        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle(request));
    }

    public IEnumerator SetNotificationState(bool notificationEnabled, Action<HttpResponse> callback)
    {
        string json = _jsonService.Serialize(new NotificationApiInput
        {
            notificationEnabled = notificationEnabled
        });

        UnityWebRequest request = _httpRequest.Post(
            _urlService.CreateUrl("Account/SetNotificationState"), json);

        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle(request));
    }

    public IEnumerator SetNotificationToken(string token, Action<HttpResponse> callback)
    {
        string json = _jsonService.Serialize(new NotificationTokenApiInput
        {
            token = token
        });

        UnityWebRequest request = _httpRequest.Post(
            _urlService.CreateUrl("Account/SetNotificationToken"), json);

        _pendingRequestService.Store(request);
        yield return request.SendWebRequest();
        _pendingRequestService.DeleteIfRequestSucceeded(request);

        callback(_httpResponseHandler.Handle(request));
    }
}
}
