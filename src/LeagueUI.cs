/*
 * Page showing daily, weekly and monthly league leaderboards, chosen by tab, with back and next
 * buttons stepping between the current period and older ones. Opening the page or changing the tab
 * calls GetTopUsers for PageIndex.Home, which clears the title, timer and self row, then sends the
 * request for that league type. On success, a request stores the page index, fills the scroll
 * list, restarts the timer, shows or hides the player's own row, and refreshes the title and
 * buttons. A 404 ends quietly; other failures open a retry-or-quit prompt. _leagueType and
 * _pageIndex are the shared state that navigation, title and button logic read.
 */
using System.Linq;
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Views.PageNavigations;
using Sysavan.Core.Views.Tabs;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.HomePage;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Leagues;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using static Sysavan.Services.Models.Leagues.LeagueServiceOutput;

public class LeagueUI : Page
{
    const int dailyIndex = 0;
    const int weeklyIndex = 1;
    const int monthlyIndex = 2;


    public Button backButton;
    public LeagueScrollController leagueScrollController;
    public LeagueTimer leagueTimer;
    public Button nextButton;
    public PageNavigation pageNavigation;
    public GameObject panel;
    public LeagueItemView selfLeagueItemView;

    public TabContainer tabContainer;

    public TextMeshProUGUI title;

    IAccountService _accountService;
    IApplicationService _applicationService;
    Canvas _canvas;
    DiContainer _diContainer;
    ILeagueService _leagueService;
    LeagueType _leagueType;
    PageIndex _pageIndex;
    ServiceRunner _serviceRunner;
    IStartupService _startupService;

    /// <summary>
    /// Looks up the Canvas lazily and caches it. Unity's overloaded bool check also treats a
    /// destroyed component as missing, so the lookup runs again in that case.
    /// </summary>
    Canvas Canvas
    {
        get
        {
            if (!_canvas)
            {
                _canvas = GetComponent<Canvas>();
            }

            return _canvas;
        }
    }

    /// <summary>
    /// Requests the next PageIndex value for the same league. CheckButton hides this button on
    /// ThreeHistory, which bounds the step.
    /// </summary>
    public void BackHistory()
    {
        var page = _pageIndex + 1;
        GetTopUsers(_leagueType, page);
    }

    /// <summary>
    /// Daily request. The service callback stores the response, and onFinish reads it once the
    /// runner finishes the task.
    /// </summary>
    public void GetDailyTopUsers(LeagueType leagueType, PageIndex page)
    {
        ServiceResponse<LeagueServiceOutput> response = null;
        _serviceRunner.Run(
            _leagueService.GetDailyTopUsers(page,
                r => response = r),
            false, AsyncTaskPriority.High)
            .onFinish = () =>
            {
                // A response the runner already handled needs nothing further here.
                if (response.isHandled)
                {
                    return true;
                }

                if (response.isSucceeded)
                {
                    // _pageIndex changes only on success, so after a failed or 404 request the
                    // index, list and buttons still reflect the last page that loaded.
                    _pageIndex = page;
                    // The projection is lazy; ToList below runs it, and IsMyUser is evaluated then
                    // to mark the player's own row for tinting.
                    var topUsers = response.output.topUsers.Select(s => new LeagueModel
                    {
                        userId = s.userId,
                        avatarPartIds = s.avatarPartIds,
                        displayName = s.displayName,
                        level = s.level,
                        leagueScore = s.leagueScore,
                        score = s.score,
                        rank = s.rank,
                        isMyUser = IsMyUser(s.userId)
                    });
                    leagueScrollController.SetData(topUsers.ToList());
                    // The timer reads the _leagueType field, not the leagueType argument, so the
                    // field decides which boundary is counted down.
                    leagueTimer.RemainderTime(_leagueType, ServerTime.now, response.output.endDate, _pageIndex);
                    // The player's own row is filled with isMyUser true so it gets SelfColor. It
                    // is hidden when the response has no user entry.
                    if (response.output.user != null)
                    {
                        selfLeagueItemView.Set(response.output.user.rank, response.output.user.userId,
                            response.output.user.displayName, response.output.user.avatarPartIds, response.output.user.level, response.output.user.score, 0, true, response.output.user.leagueScore);
                        selfLeagueItemView.gameObject.SetActive(true);
                    }
                    else
                    {
                        selfLeagueItemView.gameObject.SetActive(false);
                    }

                    // Both read the updated _pageIndex, so they must run after it is set above.
                    ShowTitle();
                    CheckButton();
                    return true;
                }

                // A 404 leaves the cleared view as it is, with no prompt.
                if (response.httpStatusCode == 404)
                {
                    return true;
                }

                // On retry, an unreachable network requests the same league and page again; any
                // other error restarts the application. Quit closes it.
                var result = _serviceRunner.Prompt(response, RetryMode.RetryOrQuit);
                result.onRetry = () =>
                {
                    if (response.isInternetNotReachable)
                    {
                        GetDailyTopUsers(leagueType, page);
                    }
                    else
                    {
                        _applicationService.Restart();
                    }
                };
                result.onQuit = () => { _applicationService.Quit(); };
                return true;
            };
    }

    /// <summary>
    /// Same flow as the daily request but uses the monthly service. Its retry calls this method
    /// directly, without clearing the view first.
    /// </summary>
    public void GetMonthlyTopUsers(LeagueType leagueType, PageIndex page)
    {
        ServiceResponse<LeagueServiceOutput> response = null;
        _serviceRunner.Run(
            _leagueService.GetMonthlyTopUsers(page,
                r => response = r),
            false, AsyncTaskPriority.High)
            .onFinish = () =>
            {
                if (response.isHandled)
                {
                    return true;
                }

                if (response.isSucceeded)
                {
                    _pageIndex = page;
                    var topUsers = response.output.topUsers.Select(s => new LeagueModel
                    {
                        userId = s.userId,
                        avatarPartIds = s.avatarPartIds,
                        displayName = s.displayName,
                        level = s.level,
                        leagueScore = s.leagueScore,
                        score = s.score,
                        rank = s.rank,
                        isMyUser = IsMyUser(s.userId)
                    });
                    leagueScrollController.SetData(topUsers.ToList());
                    leagueTimer.RemainderTime(_leagueType, ServerTime.now, response.output.endDate, _pageIndex);
                    if (response.output.user != null)
                    {
                        selfLeagueItemView.Set(response.output.user.rank, response.output.user.userId,
                            response.output.user.displayName, response.output.user.avatarPartIds, response.output.user.level, response.output.user.score, 0, true, response.output.user.leagueScore);
                        selfLeagueItemView.gameObject.SetActive(true);
                    }
                    else
                    {
                        selfLeagueItemView.gameObject.SetActive(false);
                    }

                    ShowTitle();
                    CheckButton();
                    return true;
                }

                if (response.httpStatusCode == 404)
                {
                    return true;
                }

                var result = _serviceRunner.Prompt(response, RetryMode.RetryOrQuit);
                result.onRetry = () =>
                {
                    if (response.isInternetNotReachable)
                    {
                        GetMonthlyTopUsers(leagueType, page);
                    }
                    else
                    {
                        _applicationService.Restart();
                    }
                };
                result.onQuit = () => { _applicationService.Quit(); };
                return true;
            };
    }

    /// <summary>
    /// Clears the title, timer and self row before sending a request. A league type not listed
    /// below only clears the view.
    /// </summary>
    public void GetTopUsers(LeagueType leagueType, PageIndex page)
    {
        ResetValues();
        switch (leagueType)
        {
            case LeagueType.Daily:
                GetDailyTopUsers(leagueType, page);
                break;
            case LeagueType.Weekly:
                GetWeeklyTopUsers(leagueType, page);
                break;
            case LeagueType.Monthly:
                GetMonthlyTopUsers(leagueType, page);
                break;
        }
    }

    /// <summary>
    /// Same flow as the daily request but uses the weekly service. Its retry goes through
    /// GetTopUsers, so the view is cleared before the new request.
    /// </summary>
    public void GetWeeklyTopUsers(LeagueType leagueType, PageIndex page)
    {
        ServiceResponse<LeagueServiceOutput> response = null;
        _serviceRunner.Run(
            _leagueService.GetWeeklyTopUsers(page,
                r => response = r),
            false, AsyncTaskPriority.High)
            .onFinish = () =>
            {
                if (response.isHandled)
                {
                    return true;
                }

                if (response.isSucceeded)
                {
                    _pageIndex = page;
                    var topUsers = response.output.topUsers.Select(s => new LeagueModel
                    {
                        userId = s.userId,
                        avatarPartIds = s.avatarPartIds,
                        displayName = s.displayName,
                        level = s.level,
                        leagueScore = s.leagueScore,
                        score = s.score,
                        rank = s.rank,
                        isMyUser = IsMyUser(s.userId)
                    });
                    leagueScrollController.SetData(topUsers.ToList());
                    leagueTimer.RemainderTime(_leagueType, ServerTime.now, response.output.endDate, _pageIndex);
                    if (response.output.user != null)
                    {
                        selfLeagueItemView.Set(response.output.user.rank, response.output.user.userId,
                            response.output.user.displayName, response.output.user.avatarPartIds, response.output.user.level, response.output.user.score, 0, true, response.output.user.leagueScore);
                        selfLeagueItemView.gameObject.SetActive(true);
                    }
                    else
                    {
                        selfLeagueItemView.gameObject.SetActive(false);
                    }

                    ShowTitle();
                    CheckButton();
                    return true;
                }

                if (response.httpStatusCode == 404)
                {
                    return true;
                }

                var result = _serviceRunner.Prompt(response, RetryMode.RetryOrQuit);
                result.onRetry = () =>
                {
                    if (response.isInternetNotReachable)
                    {
                        // Routes through GetTopUsers, unlike the other two retries, so ResetValues
                        // runs again before the request.
                        GetTopUsers(leagueType, page);
                    }
                    else
                    {
                        _applicationService.Restart();
                    }
                };
                result.onQuit = () => { _applicationService.Quit(); };
                return true;
            };
    }

    /// <summary>
    /// Zenject supplies the services. _diContainer is later used to inject dialog game objects.
    /// </summary>
    [Inject]
    public void InjectServices(
        IAccountService accountService,
        IApplicationService applicationService,
        ServiceRunner serviceRunner,
        DiContainer diContainer,
        ILeagueService leagueService,
        IStartupService startupService)
    {
        _accountService = accountService;
        _applicationService = applicationService;
        _serviceRunner = serviceRunner;
        _diContainer = diContainer;
        _leagueService = leagueService;
        _startupService = startupService;
    }

    /// <summary>
    /// True when the id matches the signed-in account; it decides the highlighted row in the list.
    /// </summary>
    public bool IsMyUser(long userId)
    {
        return _accountService.userId == userId;
    }

    /// <summary>
    /// Requests the previous PageIndex value. CheckButton hides this button on Home, so it never
    /// steps below the current period.
    /// </summary>
    public void NextHistory()
    {
        var page = _pageIndex - 1;
        GetTopUsers(_leagueType, page);
    }

    /// <summary>
    /// Makes sure the object is active and the canvas is drawn, then loads the selected tab's
    /// league from PageIndex.Home.
    /// </summary>
    public override void OnOpen(bool initial)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        Canvas.enabled = true;
        // Tab indexes 0, 1 and 2 map to daily, weekly and monthly. GetTopUsers runs before
        // _leagueType and _pageIndex are assigned, and the success callbacks read those fields.
        switch (tabContainer.selectedIndex)
        {
            case 0:
                GetTopUsers(LeagueType.Daily, PageIndex.Home);
                _leagueType = LeagueType.Daily;
                _pageIndex = PageIndex.Home;
                break;
            case 1:
                GetTopUsers(LeagueType.Weekly, PageIndex.Home);
                _leagueType = LeagueType.Weekly;
                _pageIndex = PageIndex.Home;
                break;
            case 2:
                GetTopUsers(LeagueType.Monthly, PageIndex.Home);
                _leagueType = LeagueType.Monthly;
                _pageIndex = PageIndex.Home;
                break;
        }

        // Must be balanced by the unsubscribe in OnClose; otherwise each open adds another handler
        // to the header.
        HomePageUI.current.header.onHelpButtonClick += OnHelpButtonClick;
    }

    /// <summary>
    /// A tap on the player's own row is ignored; any other row opens the user dialog and plays the
    /// click sound.
    /// </summary>
    public void OpenUserRankModel(LeagueModel rankModel)
    {
        if (rankModel.userId == _accountService.userId)
        {
            return;
        }

        var dlg = CreateUserDialogBox();
        dlg.Open("کاربر", rankModel.userId, rankModel.displayName, rankModel.avatarPartIds, rankModel.level, rankModel.score, 15);
        AudioPlayer.instance.Play("AudioClick");
    }

    /// <summary>
    /// Hides the canvas, clears the title, timer and self row, and removes the help handler added
    /// in OnOpen.
    /// </summary>
    protected override void OnClose()
    {
        Canvas.enabled = false;
        base.OnClose();
        ResetValues();
        HomePageUI.current.header.onHelpButtonClick -= OnHelpButtonClick;
    }

    /// <summary>
    /// Home hides next and ThreeHistory hides back, so navigation stays within those two ends;
    /// every other page shows both buttons.
    /// </summary>
    void CheckButton()
    {
        if (_pageIndex == PageIndex.Home)
        {
            nextButton.gameObject.SetActive(false);
        }
        else
        {
            nextButton.gameObject.SetActive(true);
        }

        if (_pageIndex == PageIndex.ThreeHistory)
        {
            backButton.gameObject.SetActive(false);
        }
        else
        {
            backButton.gameObject.SetActive(true);
        }
    }

    UserDialogBox CreateUserDialogBox()
    {
        var dlg = DialogBoxManager.Get<UserDialogBox>("UserDialogBox");
        _diContainer.InjectGameObject(dlg.gameObject);
        // Lowers the dialog's canvas sorting order by one after injection.
        dlg.GetComponent<Canvas>().sortingOrder--;
        return dlg;
    }

    void InitializeLeagueList()
    {
        // Row taps in the scroll list open the user dialog for that row's model.
        leagueScrollController.onClick = OpenUserRankModel;
    }

    void OnHelpButtonClick()
    {
        AudioPlayer.instance.Play("AudioClick");
        // Placeholders {0} to {8} take the nine coin-reward settings in order: day, week and then
        // month, each for first, second and third place.
        HomePageUI.current.header.OpenHelpBalloonBox("لیگ", string.Format(
            "1. بر اساس برد و باخت‌های بازی امتیازی " +
            "\n هر کاربر می‌باشد " +
            "\n 2. برآینده بردو باخت‌های کاربران امتیاز لیگ " +
            "\n را تشکیل میدهد " +
            "\n 3. مجموع امتیازات لیگ در پایان روز، هفته و ماه، " +
            "\n برندگان لیگ را مشخص میکند " +
            "\n 4. درصورت تساوی امتیاز لیگ دو کاربر، " +
            "\n کاربری که تعداد بازی کمتر و جواب درست بیشتر داده " +
            "\n در رتبه بالاتر قرار می‌گیرد " +
            "\n جوایز: " +
            "\n نفر اول لیگ روزانه {0} سکه " +
            "\n نفر دوم لیگ روزانه {1} سکه " +
            "\n نفر سوم لیگ روزانه {2} سکه " +
            "\n نفر اول لیگ هفتگی {3} سکه " +
            "\n نفر دوم لیگ هفتگی {4} سکه " +
            "\n نفر سوم لیگ هفتگی {5} سکه " +
            "\n نفر اول لیگ ماهانه {6} سکه " +
            "\n نفر دوم لیگ ماهانه {7} سکه " +
            "\n نفر سوم لیگ ماهانه {8} سکه",
            _startupService.gameData.settings.dayFirstUserCoinReward,
            _startupService.gameData.settings.daySecondUserCoinReward,
            _startupService.gameData.settings.dayThirdUserCoinReward,
            _startupService.gameData.settings.weekFirstUserCoinReward,
            _startupService.gameData.settings.weekSecondUserCoinReward,
            _startupService.gameData.settings.weekThirdUserCoinReward,
            _startupService.gameData.settings.monthFirstUserCoinReward,
            _startupService.gameData.settings.monthSecondUserCoinReward,
            _startupService.gameData.settings.monthThirdUserCoinReward));
    }

    void RegisterOnClick()
    {
        // Clearing listeners before adding keeps each button bound to exactly one handler, even if
        // this runs again.
        nextButton.onClick.RemoveAllListeners();
        nextButton.onClick.AddListener(NextHistory);
        backButton.onClick.RemoveAllListeners();
        backButton.onClick.AddListener(BackHistory);
    }

    void ResetValues()
    {
        // Blanks the timer labels, hides the self row and empties the title, while a request is
        // loading or a page is closing.
        leagueTimer.HiddenValues();
        selfLeagueItemView.gameObject.SetActive(false);
        title.text = "";
    }

    /// <summary>
    /// Sets a title for each league type and history page; Home clears it. A combination not listed
    /// leaves the current text unchanged.
    /// </summary>
    void ShowTitle()
    {
        switch (_leagueType)
        {
            case LeagueType.Monthly:
                switch (_pageIndex)
                {
                    case PageIndex.Home:
                        title.text = "";
                        break;
                    case PageIndex.History:
                        title.text = "یک ماه قبل";
                        break;
                    case PageIndex.TwoHistory:
                        title.text = "دو ماه قبل";
                        break;
                    case PageIndex.ThreeHistory:
                        title.text = "سه ماه قبل";
                        break;
                }

                break;
            case LeagueType.Weekly:
                switch (_pageIndex)
                {
                    case PageIndex.Home:
                        title.text = "";
                        break;
                    case PageIndex.History:
                        title.text = "یک هقته قبل";
                        break;
                    case PageIndex.TwoHistory:
                        title.text = "دو هفته قبل";
                        break;
                    case PageIndex.ThreeHistory:
                        title.text = "سه هفته قبل";
                        break;
                }

                break;
            case LeagueType.Daily:
                switch (_pageIndex)
                {
                    case PageIndex.Home:
                        title.text = "";
                        break;
                    case PageIndex.History:
                        title.text = "یک روز قبل";
                        break;
                    case PageIndex.TwoHistory:
                        title.text = "دو روز قبل";
                        break;
                    case PageIndex.ThreeHistory:
                        title.text = "سه روز قبل";
                        break;
                }

                break;
        }
    }

    void Start()
    {
        // The tab handler is attached before Initialize, so any selection event that Initialize
        // raises reaches this page.
        pageNavigation.onPageShowing += UserPageNavigation_OnPageShowing;
        tabContainer.onSelect += UserTabContainer_OnSelect;
        tabContainer.Initialize();
        InitializeLeagueList();
        RegisterOnClick();
    }

    /// <summary>
    /// Makes the panel visible whenever the page navigation shows a page; the page index itself is
    /// not used.
    /// </summary>
    void UserPageNavigation_OnPageShowing(int activePageIndex)
    {
        panel.gameObject.SetActive(true);
    }

    void UserTabContainer_OnSelect(bool initial, bool transitionSkipped)
    {
        // Same tab-to-league mapping as OnOpen: each selection reloads that league from
        // PageIndex.Home. An index outside 0–2 changes nothing.
        switch (tabContainer.selectedIndex)
        {
            case 0:
                GetTopUsers(LeagueType.Daily, PageIndex.Home);
                _leagueType = LeagueType.Daily;
                _pageIndex = PageIndex.Home;
                break;
            case 1:
                GetTopUsers(LeagueType.Weekly, PageIndex.Home);
                _leagueType = LeagueType.Weekly;
                _pageIndex = PageIndex.Home;
                break;
            case 2:
                GetTopUsers(LeagueType.Monthly, PageIndex.Home);
                _leagueType = LeagueType.Monthly;
                _pageIndex = PageIndex.Home;
                break;
        }
    }
}
