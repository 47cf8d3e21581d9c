/*
 * Shows a list of news items. Open creates one NewsItemView per entry under Parent and then opens
 * the dialog; the cancel button or Escape closes it. Filling the list also sets the account's
 * unseen-news count to zero.
 */
using Sysavan.Services;
using Sysavan.Services.Models.News;
using TMPro;
using Sysavan.Core.Dialogs;
using UnityEngine.UI;
using UnityEngine;
using Zenject;
using Sysavan.Presentation.Audios;


namespace Sysavan.Presentation.HomePage.Dialogs
{
    public class NewsDialogBox : DialogBox
    {
        public Button cancelButton;
        public NewsItemView NewsItemViewPrefab;
        public Transform Parent;
        IAccountService _accountService;
        DiContainer _diContainer;

        public override void Escape()
        {
            base.Escape();
            Close();
        }
        public NewsDialogBox Open(NewsServiceOutput[] newsServiceOutputs)
        {
            UpdateUI(newsServiceOutputs);

            return Open() as NewsDialogBox;
        }

        protected override void Awake()
        {
            base.Awake();

            cancelButton?.onClick.AddListener(() =>
            {
                Close();

                AudioPlayer.instance.Play("AudioClick");
            });
        }

        [Inject]
        void InjectService(DiContainer diContainer, IAccountService accountService)
        {
            _diContainer = diContainer;
            _accountService = accountService;
        }
        void UpdateUI(NewsServiceOutput[] NewsServiceOutput)
        {
            // The count is cleared even for an empty array, which adds no items.
            _accountService.data.notSeenNewsCount = 0;
            foreach (var newsServiceOutput in NewsServiceOutput)
            {
                // Each item is created through the DiContainer, so its injected ServerSettings are
                // already set when ShowDetails starts the image download.
                _diContainer.InstantiatePrefab(NewsItemViewPrefab, Parent).GetComponent<NewsItemView>().ShowDetails(newsServiceOutput);
            }
        }
    }
}
