/*
 * A support-report page with two panels: a category picker and a viewer for one category's
 * reports. A category button fetches that category's reports, and on success OpenViewer rebuilds
 * the list, scrolls to the bottom and zeroes that category's unread count. Submitting text in the
 * viewer sends a report to the selected category, appends it locally and starts a cooldown. Update
 * enforces the cooldown each frame by disabling the input and showing a countdown. Deleting a row
 * asks the server first and then removes the row. Going back from the viewer returns to the picker
 * instead of closing the page.
 */
using System;
using System.Collections;
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Views;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Support;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Settings
{
    public class ReportSettingsUI : Page
    {
        /// <summary>
        /// Links a category button to the report type it opens and to that type's unread counter.
        /// </summary>
        [Serializable]
        public struct CategoryMap
        {
            public Button button;
            public ReportType category;
            public Counter unreadCounter;
        }

        /// <summary>
        /// The backing field starts at None, so the first assignment in Start is not skipped by the
        /// setter's equality check and both panels are set.
        /// </summary>
        public enum PageType
        {
            None,
            Category,
            Viewer,
        }

        /// <summary>
        /// The number of minutes the input stays disabled after a successful report.
        /// </summary>
        public float cooldownMinutes = 1f;

        public CategoryMap[] categoryMaps;

        public Transform categoryPanel;

        public Transform cooldownTimerContainer;

        public TMPro.TextMeshProUGUI cooldownTimerText;

        [Header("Report ListView")]
        public ReportItemView reportItemViewPrefab;

        public Transform reportListViewContainer;

        public GameObject reportListViewPanel;

        public ScrollRect reportScrollRect;

        public SubmitInputField reportSubmitInputField;

        public Transform viewerPanel;

        private PageType _activePage;

        private ListView<ReportServiceOutput, ReportItemView> _reportListView;

        private IApplicationService _applicationService;

        private ReportType _selectedCategory;

        /// <summary>
        /// Server time of the last successful send. It is null when no cooldown is running.
        /// </summary>
        private DateTime? _sentReportTime;

        private ServiceRunner _serviceRunner;

        private IStartupService _startupService;

        private ISupportService _supportService;

        public PageType activePage
        {
            get => this._activePage;
            // Repeated values are ignored. Otherwise only the panel matching the page is shown,
            // and None hides both panels.
            set
            {
                if (value == this._activePage)
                {
                    return;
                }

                this._activePage = value;
                this.categoryPanel.gameObject.SetActive(value == PageType.Category);
                this.viewerPanel.gameObject.SetActive(value == PageType.Viewer);
            }
        }

        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, ISupportService supportService,
            IApplicationService applicationService, IStartupService startupService)
        {
            this._serviceRunner = serviceRunner;
            this._supportService = supportService;
            this._applicationService = applicationService;
            this._startupService = startupService;
        }

        /// <summary>
        /// Deletes the report on the server and removes its row when the deletion is confirmed.
        /// </summary>
        private void Delete(ReportServiceOutput report)
        {
            ServiceResponse serviceResponse = null;
            var task = this._serviceRunner.Run(
                this._supportService.DeleteReport(report.id, response => serviceResponse = response));
            task.onFinish += () =>
            {
                if (serviceResponse.isHandled)
                {
                    return true;
                }

                // A NotFound result also removes the row, so a report already gone on the server
                // still leaves the list.
                if (serviceResponse.isSucceeded
                    || serviceResponse.resultCode == ApiResultCode.NotFound)
                {
                    this._reportListView.RemoveItem(report);
                }
                else
                {
                    MessageBoxResult messageBoxResult =
                        this._serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                    // Retry deletes again only when the internet was unreachable. Any other
                    // failure restarts the application.
                    messageBoxResult.onRetry = () =>
                    {
                        if (serviceResponse.isInternetNotReachable)
                        {
                            this.Delete(report);
                        }
                        else
                        {
                            this._applicationService.Restart();
                        }
                    };
                    messageBoxResult.onQuit = this._applicationService.Quit;
                }

                return true;
            };
        }

        /// <summary>
        /// On failure this shows a prompt without retry, and the category panel stays open.
        /// </summary>
        private void FetchReportsByCategory(ReportType category)
        {
            AudioPlayer.instance.Play("AudioClick");
            ServiceResponse<ReportServiceOutput[]> serviceResponse = null;
            var task = this._serviceRunner.Run(
                this._supportService.GetReports(category, response => serviceResponse = response));
            task.onFinish = () =>
            {
                if (serviceResponse.isHandled)
                {
                    return true;
                }

                if (serviceResponse.isSucceeded)
                {
                    this.OpenViewer(category, serviceResponse.output);
                }
                else
                {
                    this._serviceRunner.Prompt(serviceResponse, RetryMode.NoRetry);
                }

                return true;
            };
        }

        /// <summary>
        /// Zeroes the locally held unread count for the category and refreshes the home page
        /// counter. A category outside the five listed changes no count but still triggers the
        /// refresh.
        /// </summary>
        private void MarkAsRead(ReportType category)
        {
            switch (category)
            {
                case ReportType.Content:
                    this._startupService.gameData.notSeenReportCount.content = 0;
                    break;
                case ReportType.Bug:
                    this._startupService.gameData.notSeenReportCount.bug = 0;
                    break;
                case ReportType.SuggestNewFeature:
                    this._startupService.gameData.notSeenReportCount.suggestNewFeature = 0;
                    break;
                case ReportType.Criticism:
                    this._startupService.gameData.notSeenReportCount.criticism = 0;
                    break;
                case ReportType.Payment:
                    this._startupService.gameData.notSeenReportCount.payment = 0;
                    break;
            }

            HomePageUI.current.UpdateUnreadReportsCounter();
        }

        /// <summary>
        /// The selected category is stored before the list is built, so later submissions go to the
        /// category being viewed.
        /// </summary>
        private void OpenViewer(ReportType category, ReportServiceOutput[] reports)
        {
            this.activePage = PageType.Viewer;
            this._selectedCategory = category;
            this.reportSubmitInputField.text = "";
            // A list left over from a previously opened category is cleared before the new one
            // replaces it.
            if (this._reportListView != null)
            {
                this._reportListView.Clear();
            }

            this._reportListView =
                new ListView<ReportServiceOutput, ReportItemView>(reports,
                    (report, view) =>
                    {
                        // Reuses the view passed in when there is one, and otherwise instantiates
                        // the prefab into the container. The next callback destroys a removed
                        // row's object.
                        view = view ?? GameObject.Instantiate(this.reportItemViewPrefab,
                            this.reportListViewContainer);

                        view.Set(report.description, report.reply, report.createdDate,
                            () => this.Delete(report));
                        return view;
                    },
                    (report, view) => { GameObject.Destroy(view.gameObject); },
                    report => { });
            _reportListView.Refresh();
            // A normalized position of 0 is the bottom of the scroll range.
            this.reportScrollRect.verticalNormalizedPosition = 0;
            this.MarkAsRead(category);
        }

        /// <summary>
        /// Text shorter than two characters is refused locally. For example, "a" shows a warning
        /// and sends nothing.
        /// </summary>
        private void ReportSubmitInputField_OnSubmit(string text)
        {
            if (text.Length < 2)
            {
                this._serviceRunner.Prompt("حداقل دو کاراکتر وارد کن",
                    RetryMode.NoRetry,
                    MessageType.Warning);
                return;
            }

            ServiceResponse serviceResponse = null;
            var task = this._serviceRunner.Run(
                this._supportService.SendReport(text, this._selectedCategory,
                    response => serviceResponse = response));
            task.onFinish = () =>
            {
                if (serviceResponse.isHandled)
                {
                    return true;
                }

                if (serviceResponse.isSucceeded)
                {
                    // The new row is built locally from the sent text and the current server time
                    // rather than fetched again. It carries no reply.
                    this._reportListView.AddItem(new ReportServiceOutput()
                    {
                        description = text,
                        createdDate = ServerTime.now
                    });
                    this.reportSubmitInputField.text = "";
                    // The cooldown starts only here, so only successful sends are rate-limited.
                    this._sentReportTime = ServerTime.now;
                    // The scroll waits for the end of the frame so the new row is part of the
                    // layout before the view moves to the bottom.
                    this.StartCoroutine(this.ScrollDownOnEndOfFrame());
                }
                else
                {
                    MessageBoxResult messageBoxResult =
                        this._serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                    // Retry resends the same text only when the internet was unreachable. Any
                    // other failure restarts the application.
                    messageBoxResult.onRetry = () =>
                    {
                        if (serviceResponse.isInternetNotReachable)
                        {
                            this.ReportSubmitInputField_OnSubmit(text);
                        }
                        else
                        {
                            this._applicationService.Restart();
                        }
                    };
                    messageBoxResult.onQuit = () => { this._applicationService.Quit(); };
                }

                return true;
            };
        }

        private IEnumerator ScrollDownOnEndOfFrame()
        {
            yield return new WaitForEndOfFrame();
            this.reportScrollRect.verticalNormalizedPosition = 0;
        }

        private void Start()
        {
            this.activePage = PageType.Category;
            // Each lambda captures its own copy m of the struct, so each button fetches its own
            // category.
            Array.ForEach(this.categoryMaps,
                m => m.button.onClick.AddListener(() => { this.FetchReportsByCategory(m.category); }));
            // The click sound plays after the submit handler, including when the text is refused.
            this.reportSubmitInputField.onSubmit += value =>
            {
                this.ReportSubmitInputField_OnSubmit(value);
                AudioPlayer.instance.Play("AudioClick");
            };
        }

        private void Update()
        {
            this.UpdateCooldownTimer();
        }

        /// <summary>
        /// With cooldownMinutes 1 and 20 seconds elapsed, about 0.667 minutes remain: the input
        /// stays disabled and the text shows 40 seconds. Once the remainder drops below zero, the
        /// input is enabled and the send time is cleared.
        /// </summary>
        private void UpdateCooldownTimer()
        {
            if (!this._sentReportTime.HasValue)
            {
                this.cooldownTimerContainer.gameObject.SetActive(false);
                return;
            }

            var cooldownPassedMinutes = (ServerTime.now - this._sentReportTime.Value).TotalMinutes;
            var cooldownRemainingMinutes = this.cooldownMinutes - cooldownPassedMinutes;
            // At exactly zero remaining, the input stays disabled and the timer is hidden for that
            // frame. The next frame goes negative and ends the cooldown.
            this.reportSubmitInputField.interactable = cooldownRemainingMinutes < 0;
            this.cooldownTimerContainer.gameObject.SetActive(cooldownRemainingMinutes > 0);
            if (cooldownRemainingMinutes < 0)
            {
                this._sentReportTime = null;
                return;
            }

            // Minutes and hours are prefixed only when nonzero. For example, 90 remaining minutes
            // gives 1 hour, 30 minutes and 0 seconds.
            var remainingTime = TimeSpan.FromMinutes(cooldownRemainingMinutes);
            var remainingString = $"{remainingTime.Seconds} ثانیه";
            if (remainingTime.Minutes > 0)
            {
                remainingString = $" {remainingTime.Minutes} دقیقه و " + remainingString;
            }

            if (remainingTime.Hours > 0)
            {
                remainingString = $" {remainingTime.Hours} ساعت و" + remainingString;
            }

            this.cooldownTimerText.text = remainingString + " تا ارسال گزارش بعدی";
        }

        #region Infrastructure

        /// <summary>
        /// Only the first opening activates the page. Any later open call closes it instead.
        /// </summary>
        public override void OnOpen(bool initial)
        {
            if (initial)
            {
                this.gameObject.SetActive(true);
                return;
            }

            this.Close();
        }

        /// <summary>
        /// Back from the viewer returns to the category picker, and only from the picker does the
        /// page really close. With activePage set to None, nothing happens.
        /// </summary>
        protected override void CloseQuery()
        {
            switch (this.activePage)
            {
                case PageType.Category:
                    base.CloseQuery();
                    break;

                case PageType.Viewer:
                    this.activePage = PageType.Category;
                    break;
            }
        }

        /// <summary>
        /// The object is deactivated before the base close logic runs.
        /// </summary>
        protected override void OnClose()
        {
            this.gameObject.SetActive(false);
            base.OnClose();
        }

        #endregion
    }
}
