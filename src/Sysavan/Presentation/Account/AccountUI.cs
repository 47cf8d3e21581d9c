/*
 * Unity component for the account screen, covering guest listing, guest login, guest registration,
 * email login and password reset. Start wires the two buttons, hides the guest panel, asks for the
 * accounts returned by GetAccountsByDeviceId and clears eight services' caches. Guest login
 * fetches a password by user id, registration creates an account, and both then log in by user id.
 * The email path opens a LoginBox, and its login closes the box, which then triggers OnLoginDone.
 * Service calls go through ServiceRunner: a callback captures the response and onFinish reads it.
 * sharedProgressBox is the one progress dialog these flows open, close and reset to null.
 */
using System;
using System.Collections;
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Views;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Applications;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Account;
using Sysavan.WebApi.Infrastructure;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Presentation.Settings;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.Account
{
  /// <summary>
  /// Buttons and list containers are assigned in the inspector, and services arrive through
  /// InjectServices.
  /// </summary>
  public class AccountUI : MonoBehaviour
  {
    /// <summary>
    /// Row prefab instantiated through the DI container once per guest account, under
    /// guestAccountListViewContainer.
    /// </summary>
    [Header("ListView")]
    public AccountItemView guestAccountItemViewPrefab;
    public Transform guestAccountListViewContainer;
    /// <summary>
    /// Hidden in Start and shown only when at least one guest account comes back.
    /// </summary>
    public GameObject guestAccountListViewPanel;

    [Header("Buttons")]
    public Button loginAsRegisteredUserButton;
    public Button registerAsGuestButton;

    IAccountService _accountService;
    IAdsService _adsService;
    IApplicationService _applicationService;
    DiContainer _diContainer;
    IGameHelperService _gameHelperService;
    IGroupGameService _groupGameService;
    IMessagingService _messagingService;
    IOneTimeRunService _oneTimeRunService;
    IPendingRequestService _pendingRequestService;
    ServiceRunner _serviceRunner;
    SettingsService _settingsService;
    IShopsService _shopsService;
    IStartupHelperService _startupHelperService;
    ISupportService _supportService;
    ITutorialService _tutorialService;
    /// <summary>
    /// Created in PopulateGuestAccountsListView and left null when there are no guest accounts.
    /// </summary>
    ListView<AccountsByDeviceIdServiceOutput, AccountItemView> _guestAccountListView;
    /// <summary>
    /// Progress dialog shared by the guest login, registration and retry paths; every path that
    /// closes it also sets it to null, which is how LoginUsingEmailCredential tells whether one is
    /// open.
    /// </summary>
    DialogBox sharedProgressBox;

    /// <summary>
    /// Only stores the injected dependencies; no work starts here.
    /// </summary>
    [Inject]
    public void InjectServices(
        ServiceRunner serviceRunner,
        DiContainer diContainer,
        IAccountService accountService,
        IStartupHelperService startupHelperService,
        IShopsService shopsService,
        IGameHelperService gameHelperService,
        IMessagingService messagingService,
        IPendingRequestService pendingRequestService,
        ISupportService supportService,
        SettingsService settingsService,
        IOneTimeRunService oneTimeRunService,
        IAdsService adsService,
        ITutorialService tutorialService,
        IGroupGameService groupGameService,
        IApplicationService applicationService)
    {
      _serviceRunner = serviceRunner;
      _diContainer = diContainer;
      _accountService = accountService;
      _startupHelperService = startupHelperService;
      _shopsService = shopsService;
      _gameHelperService = gameHelperService;
      _messagingService = messagingService;
      _pendingRequestService = pendingRequestService;
      _supportService = supportService;
      _settingsService = settingsService;
      _oneTimeRunService = oneTimeRunService;
      _adsService = adsService;
      _tutorialService = tutorialService;
      _groupGameService = groupGameService;
      _applicationService = applicationService;
    }

    /// <summary>
    /// Runs GetAccountsByDeviceId without the runner's progress indicator. onDone gets the output
    /// only on success. A failure offers retry, which calls this again with the same onDone, or
    /// quit.
    /// </summary>
    void FetchGuestAccounts(Action<AccountsByDeviceIdServiceOutput[]> onDone)
    {
      // Set by the service callback and read later inside onFinish.
      ServiceResponse<AccountsByDeviceIdServiceOutput[]> serviceResponse = null;
      var serviceRun = _serviceRunner.Run(
          service: _accountService.GetAccountsByDeviceId(response => serviceResponse = response),
          progress: false, AsyncTaskPriority.High);

      serviceRun.onFinish = () =>
      {
        // A handled response stops here, without calling onDone and without prompting.
        if (serviceResponse.isHandled)
          return true;

        if (serviceResponse.isSucceeded)
        {
          onDone(serviceResponse.output);
          return true;
        }

        var messageBoxResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
        messageBoxResult.onRetry = () => FetchGuestAccounts(onDone);
        messageBoxResult.onQuit = () => _applicationService.Quit();
        return true;
      };
    }

    /// <summary>
    /// Opens a progress box, waits one frame, loads the scene at build index 2 and closes the box
    /// once loading completes.
    /// </summary>
    IEnumerator LoadHomeScene()
    {
      print("Load Home Scene");

      var loadHome = DialogBoxManager.Get<ProgressBox>("Progressbox");
      var progressBox = loadHome.Open();
      yield return null;

      yield return SceneManager.LoadSceneAsync(2);
      progressBox.Close();
    }

    /// <summary>
    /// Same retry-or-quit pattern as FetchGuestAccounts, wrapped around _shopsService.GetAll;
    /// onDone receives no data.
    /// </summary>
    void LoadShops(Action onDone)
    {
      ServiceResponse<Domain.Shops.Shop> serviceResponse = null;
      var serviceRun = _serviceRunner.Run(
          service: _shopsService.GetAll(response => serviceResponse = response),
          progress: false, AsyncTaskPriority.High);

      serviceRun.onFinish = () =>
      {
        print("Shop end");
        if (serviceResponse.isHandled)
          return true;

        if (serviceResponse.isSucceeded)
        {
          onDone();
          return true;
        }

        var messageBoxResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
        messageBoxResult.onRetry = () => LoadShops(onDone);
        messageBoxResult.onQuit = () => _applicationService.Quit();
        return true;
      };
    }

    /// <summary>
    /// First step of guest login: opens sharedProgressBox, fetches the password for userId and, on
    /// success, hands off to LoginUsingUserIdCredential, which closes the box. On failure the box
    /// closes before any prompt appears.
    /// </summary>
    void LoginAsGuest(long userId)
    {
      sharedProgressBox = DialogBoxManager.Get<ProgressBox>("Progressbox").Open();

      ServiceResponse<PasswordByDeviceIdServiceOutput> serviceResponse = null;

      var serviceRun = _serviceRunner.Run(
          service: _accountService.GetPasswordByDeviceId(userId, response => serviceResponse = response),
          progress: true, AsyncTaskPriority.High);

      serviceRun.onFinish = () =>
      {
        if (serviceResponse.isHandled)
          return true;

        if (serviceResponse.isSucceeded)
        {
          LoginUsingUserIdCredential(userId, serviceResponse.output.password);
          return true;
        }

        // The prompt waits until the box has finished closing, and the field is cleared because
        // retry calls LoginAsGuest, which opens a new box.
        sharedProgressBox.Close().onClose += prgBox =>
        {
          sharedProgressBox = null;
          var messageBoxResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
          messageBoxResult.onRetry = () => LoginAsGuest(userId);
          messageBoxResult.onQuit = () => _applicationService.Quit();
        };
        return true;
      };
    }

    /// <summary>
    /// Opens the LoginBox with both handlers. A validation failure shows an error and leaves the
    /// box open. A successful login only sets loginSucceeded and closes the box; OnLoginDone then
    /// runs from the box's onClose, so a cancelled box leads to nothing further.
    /// </summary>
    void LoginAsRegisteredUser()
    {
      LoginBox loginBox = DialogBoxManager.Get<LoginBox>("LoginBox");
      // Shared by both lambdas: written by the login callback and read when the box closes.
      bool loginSucceeded = false;

      loginBox.onLoginButtonClick = () =>
      {
        print("onLoginButtonClick");
        // Validate email and password
        if (string.IsNullOrEmpty(loginBox.email))
        {
          _serviceRunner.Prompt("لطفا ایمیلت رو وارد کن", RetryMode.NoRetry, MessageType.Error);
          return;
        }

        if (!loginBox.IsEmailValid())
        {
          _serviceRunner.Prompt("ایمیلت رو درست وارد کن", RetryMode.NoRetry, MessageType.Error);
          return;
        }

        if (string.IsNullOrEmpty(loginBox.password))
        {
          _serviceRunner.Prompt("کلمه عبورت رو وارد کن", RetryMode.NoRetry, MessageType.Error);
          return;
        }

        // IsPasswordValid requires at least 6 characters, so a 5-character password is rejected
        // here before any request is sent.
        if (!loginBox.IsPasswordValid())
        {
          _serviceRunner.Prompt("کلمه عبور باید حداقل 6 حرف باشه", RetryMode.NoRetry, MessageType.Error);
          return;
        }

        print("LoginUsingEmailCredential");
        LoginUsingEmailCredential(loginBox.email, loginBox.password, () =>
        {
          print("Login success!");
          loginSucceeded = true;
          loginBox.Close();
        });
      };

      // Password recovery uses only the email, and an empty or invalid email never reaches the
      // service.
      loginBox.onRecoverButtonClick = () =>
      {
        // Validate email
        if (string.IsNullOrEmpty(loginBox.email))
        {
          _serviceRunner.Prompt("لطفا ایمیلت رو وارد کن", RetryMode.NoRetry, MessageType.Error);
          return;
        }

        if (!loginBox.IsEmailValid())
        {
          _serviceRunner.Prompt("ایمیلت رو درست وارد کن", RetryMode.NoRetry, MessageType.Error);
          return;
        }

        // Start recover password mode
        RecoverPasswordOfRegisteredUser(loginBox.email);
      };

      // Passes the titles LoginBox shows when it switches between login and recover modes.
      loginBox.Open("ورود", "بازیابی کلمه عبور").onClose += box =>
      {
        print("OnClosed");
        if (loginSucceeded)
          OnLoginDone();
      };
    }

    /// <summary>
    /// Logs in by email and password without the runner's progress indicator. An invalid password
    /// shows a fixed error with no retry. Other failures offer retry or cancel; retry opens a new
    /// progress box and calls this again with the same onDone.
    /// </summary>
    void LoginUsingEmailCredential(string email, string password, Action onDone)
    {
      ServiceResponse<Domain.OAuthTokens> serviceResponse = null;

      var serviceRun = _serviceRunner.Run(
          service: _accountService.Login(email, password, response => serviceResponse = response),
          progress: false, AsyncTaskPriority.High);

      serviceRun.onFinish = () =>
      {
        // On the LoginBox path no box is opened at first; only the retry below opens one, so this
        // closes that box.
        if (sharedProgressBox != null)
        {
          sharedProgressBox.Close();
          sharedProgressBox = null;
        }

        if (serviceResponse.isHandled)
          return true;

        if (serviceResponse.isSucceeded)
        {
          onDone?.Invoke();
          return true;
        }

        var resultCode = serviceResponse.resultCode;
        if (resultCode == ApiResultCode.InvalidPassword)
        {
          _serviceRunner.Prompt("نام کاربری یا کلمه عبور معتبر نیست", RetryMode.NoRetry, MessageType.Error);
        }
        else
        {
          var messageBoxResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel);
          messageBoxResult.onRetry = () =>
          {
            sharedProgressBox = DialogBoxManager.Get<ProgressBox>("Progressbox").Open();

            LoginUsingEmailCredential(email, password, onDone);
          };
        }

        return true;
      };
    }

    /// <summary>
    /// Final step of both guest flows; it expects sharedProgressBox to be open, as LoginAsGuest and
    /// RegisterAsGuest leave it. It closes the box and handles the response only once the close
    /// finishes. Success calls OnLoginDone, an invalid password gets a fixed error, and other
    /// failures offer retry, which reopens the box first.
    /// </summary>
    void LoginUsingUserIdCredential(long userId, string password)
    {
      ServiceResponse<Domain.OAuthTokens> serviceResponse = null;

      var serviceRun = _serviceRunner.Run(
          service: _accountService.Login(userId, password, response => serviceResponse = response),
          progress: true, AsyncTaskPriority.High);

      serviceRun.onFinish = () =>
      {
        sharedProgressBox.Close().onClose += prgBox =>
        {
          sharedProgressBox = null;

          if (serviceResponse.isHandled)
            return;

          if (serviceResponse.isSucceeded)
          {
            OnLoginDone();
            return;
          }

          var resultCode = serviceResponse.resultCode;
          if (resultCode == ApiResultCode.InvalidPassword)
          {
            _serviceRunner.Prompt("نام کاربری یا کلمه عبور معتبر نیست", RetryMode.NoRetry, MessageType.Error);
          }

          else
          {
            var messageBoxResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel);
            messageBoxResult.onRetry = () =>
            {
              sharedProgressBox = DialogBoxManager.Get<ProgressBox>("Progressbox").Open();

              LoginUsingUserIdCredential(userId, password);
            };
          }
        };
        return true;
      };
    }

    /// <summary>
    /// Each successful login in this class ends here by restarting the application.
    /// </summary>
    void OnLoginDone()
    {
      print("Login Done!");
      _applicationService.Restart();
    }

    /// <summary>
    /// Returns early on null or empty input, so the panel stays hidden. Otherwise it builds a
    /// ListView with three callbacks: the first reuses a given view or instantiates the prefab and
    /// fills it from the account, the second destroys a row's GameObject, and the third logs in as
    /// that account's userId.
    /// </summary>
    void PopulateGuestAccountsListView(AccountsByDeviceIdServiceOutput[] accounts)
    {
      if (accounts == null || accounts.Length == 0)
        return;

      guestAccountListViewPanel.SetActive(true);
      _guestAccountListView = new ListView<AccountsByDeviceIdServiceOutput, AccountItemView>(accounts,
          (item, view) =>
          {
            // Instantiating through the Zenject container also injects the new row's own
            // dependencies.
            view = view ?? _diContainer.InstantiatePrefab(guestAccountItemViewPrefab, guestAccountListViewContainer).GetComponent<AccountItemView>();
            view.Set(item.userId, item.displayName, item.avatarPartIds, item.level, item.score);
            return view;
          },
          (item, view) => { Destroy(view.gameObject); },
          item => LoginAsGuest(item.userId));
      _guestAccountListView.Refresh();
    }

    /// <summary>
    /// Requests a password reset for email. Success shows an info message, InvalidUser shows a
    /// fixed error, and other failures use the runner's prompt with retry or quit.
    /// </summary>
    void RecoverPasswordOfRegisteredUser(string email)
    {
      ServiceResponse serviceResponse = null;

      var serviceRun = _serviceRunner.Run(
          service: _accountService.ResetPassword(email, response => serviceResponse = response),
          progress: false, AsyncTaskPriority.High);

      serviceRun.onFinish = () =>
      {
        if (serviceResponse.isHandled)
          return true;

        if (serviceResponse.isSucceeded)
        {
          _serviceRunner.Prompt("لینک بازیابی کلمه عبور به ایمیلت ارسال شد. به ایمیلت سر بزن و با زدن روی لینک، کلمه عبورت رو بازیابی کن", RetryMode.NoRetry, MessageType.Info);
          return true;
        }

        MessageBoxResult messageBoxResult;
        if (serviceResponse.resultCode == ApiResultCode.InvalidUser)
          messageBoxResult = _serviceRunner.Prompt("ایمیل وارد شده اشتباهه", RetryMode.NoRetry, MessageType.Error);
        else
          messageBoxResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);

        // Retry resends the request only when the internet was unreachable; any other failure
        // restarts the application.
        messageBoxResult.onRetry = () =>
        {
          if (serviceResponse.isInternetNotReachable)
            RecoverPasswordOfRegisteredUser(email);
          else
            _applicationService.Restart();
        };
        messageBoxResult.onQuit = () => _applicationService.Quit();
        return true;
      };
    }

    /// <summary>
    /// Coroutine that opens sharedProgressBox and yields on Create. A handled response closes the
    /// box at once. On success the box stays open and the new userId and password go to
    /// LoginUsingUserIdCredential, which closes it. On failure the prompt appears after the box
    /// closes, and retry reruns this coroutine only if the internet was unreachable, otherwise it
    /// restarts the app.
    /// </summary>
    IEnumerator RegisterAsGuest()
    {
      sharedProgressBox = DialogBoxManager.Get<ProgressBox>("Progressbox").Open();

      yield return _accountService.Create(response =>
      {
        if (response.isHandled)
        {
          sharedProgressBox.Close();
          sharedProgressBox = null;
          return;
        }

        if (response.isSucceeded)
        {
          LoginUsingUserIdCredential(response.output.userId, response.output.password);
          return;
        }

        sharedProgressBox.Close().onClose += prgBox =>
        {
          sharedProgressBox = null;
          var messageBoxResult = _serviceRunner.Prompt(response, RetryMode.RetryOrQuit);
          messageBoxResult.onRetry = () =>
          {
            if (response.isInternetNotReachable)
              StartCoroutine(RegisterAsGuest());
            else
              _applicationService.Restart();
          };
          messageBoxResult.onQuit = () => _applicationService.Quit();
        };
      });
    }

    /// <summary>
    /// Registration runs as a coroutine while registered login opens a dialog. The guest panel
    /// stays hidden until PopulateGuestAccountsListView receives at least one account.
    /// </summary>
    void Start()
    {
      loginAsRegisteredUserButton.onClick.AddListener(LoginAsRegisteredUser);
      registerAsGuestButton.onClick.AddListener(() => StartCoroutine(RegisterAsGuest()));

      guestAccountListViewPanel.SetActive(false);
      // Get list of guest users and prompt to login with one of them or register as a new guest user
      FetchGuestAccounts(accounts => PopulateGuestAccountsListView(accounts));

      // Clears cached data in eight services.
      _gameHelperService.ClearCache();
      _pendingRequestService.ClearCache();
      _supportService.ClearCache();
      _settingsService.ClearCache();
      _oneTimeRunService.ClearCache();
      _adsService.ClearCache();
      _tutorialService.ClearCache();
      _groupGameService.ClearCache();
    }
  }
}
