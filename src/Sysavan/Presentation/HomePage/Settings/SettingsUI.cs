/*
 * Settings hub page that opens one sub-page per button and tracks unread report counts. Awake
 * opens the page with no parent, then wires each button to open its sub-page with this page as
 * parent. The review button opens a freshly injected review dialog instead.
 * UpdateUnreadReportsCounter copies the unseen report counts from startup game data into the total
 * counter and into the per-category counters of the report page. CloseQuery closes the top
 * sub-page if one is open, and closes itself only when it is on top.
 */
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Views;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Services;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Settings
{
    public class SettingsUI : Page
    {
        public Button accountButton;
        public AccountSettingUI accountSettingUI;
        public Button audioButton;
        public AudioSettingsUI audioSettingsUI;
        public Button chatButton;
        public ChatSettingsUI chatSettingsUI;
        public Button createQuizButton;
        public CreateQuizSettingsUI createQuizSettingsUI;
        public Button faqButton;
        public FAQSettingsUI faqSettingsUI;
        public Button reportButton;
        public ReportSettingsUI reportSettingsUI;
        public Counter reportsUnreadCounter;
        public Button reviewButton;

        DiContainer _diContainer;
        IStartupService _startupService;

        [Inject]
        public void InjectServices(IStartupService startupService, DiContainer diContainer)
        {
            _startupService = startupService;
            _diContainer = diContainer;
        }

        public void UpdateUnreadReportsCounter()
        {
            var notSeenReportCount = _startupService.gameData.notSeenReportCount;
            // The badge shows the total unseen count from startup data.
            reportsUnreadCounter.intValue = notSeenReportCount.totalValue;

            // Each category map gets its matching count; a map with any other category keeps its
            // counter as it was.
            foreach (var categoryMap in reportSettingsUI.categoryMaps)
            {
                switch (categoryMap.category)
                {
                    case ReportType.Content:
                        categoryMap.unreadCounter.intValue = notSeenReportCount.content;
                        break;
                    case ReportType.Bug:
                        categoryMap.unreadCounter.intValue = notSeenReportCount.bug;
                        break;
                    case ReportType.SuggestNewFeature:
                        categoryMap.unreadCounter.intValue = notSeenReportCount.suggestNewFeature;
                        break;
                    case ReportType.Criticism:
                        categoryMap.unreadCounter.intValue = notSeenReportCount.criticism;
                        break;
                    case ReportType.Payment:
                        categoryMap.unreadCounter.intValue = notSeenReportCount.payment;
                        break;
                }
            }
        }

        void Awake()
        {
            // Opens itself with a null parent before any listener is added.
            Open(null);

            accountButton.onClick.AddListener(() => OpenPage(accountSettingUI));
            audioButton.onClick.AddListener(() => OpenPage(audioSettingsUI));
            chatButton.onClick.AddListener(() => OpenPage(chatSettingsUI));
            createQuizButton.onClick.AddListener(() => OpenPage(createQuizSettingsUI));
            faqButton.onClick.AddListener(() => OpenPage(faqSettingsUI));
            reportButton.onClick.AddListener(() => OpenPage(reportSettingsUI));
            reviewButton.onClick.AddListener(() =>
            {
                AudioPlayer.instance.Play("AudioClick");
                // A dialog is fetched and injected on each click before it opens.
                var dialog = DialogBoxManager.Get<ReviewDialogBox>("ReviewDialogBox");
                _diContainer.InjectGameObject(dialog.gameObject);
                dialog.Open();
            });
        }

        /// <summary>
        /// Shared by all sub-page buttons: plays the click sound, then opens the page with this
        /// page as its parent.
        /// </summary>
        void OpenPage(Page page)
        {
            AudioPlayer.instance.Play("AudioClick");
            page.Open(this);
        }

        /// <summary>
        /// Nothing to refresh on open; counters change only through UpdateUnreadReportsCounter.
        /// </summary>
        public override void OnOpen(bool initial)
        {
        }

        protected override void CloseQuery()
        {
            // The top of the stack decides what a close request does, so a back press closes one
            // sub-page at a time before the settings page itself.
            var page = stack.Peek() as Page;

            if (page == this)
            {
                base.CloseQuery();
                return;
            }

            page.Close();
        }
    }
}
