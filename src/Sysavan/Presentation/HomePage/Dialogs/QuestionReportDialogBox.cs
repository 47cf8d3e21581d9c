/*
 * Lets the player send a text report about an item identified by an integer id. Open stores the
 * id. The input field keeps the send button enabled only while the text is not blank. Send posts
 * the report through IContentService via ServiceRunner. Success closes the dialog, and other
 * failures offer retry, restart or quit.
 */
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Dialogs
{
    public class QuestionReportDialogBox : DialogBox
    {
        public Button cancelButton;
        public TMP_InputField inputField;
        public Button sendButton;
        IApplicationService _applicationService;
        IContentService _contentService;
        int _id;
        ServiceRunner _serviceRunner;

        /// <summary>
        /// Report text as sent: the input after StripSurrogatePairs, recomputed on every read.
        /// </summary>
        string _description => inputField.text.StripSurrogatePairs();

        public override void Escape()
        {
            base.Escape();
            Close();
        }

        public DialogBox Open(int id)
        {
            Open();
            // The id is stored after Open runs, and is read only later, when Send is called.
            _id = id;
            return this;
        }
        public void Send()
        {
            AudioPlayer.instance.Play("AudioClick");

            QuestionReport();
        }

        protected override void Awake()
        {
            base.Awake();

            cancelButton?.onClick.AddListener(() =>
            {
                Close();

                AudioPlayer.instance.Play("AudioClick");
            });
            sendButton?.onClick.AddListener(Send);
            // Re-evaluated on every edit, so text that is blank after stripping, such as only
            // spaces, keeps send disabled.
            inputField.onValueChanged.AddListener(value => sendButton.interactable = !string.IsNullOrWhiteSpace(_description));
        }

        [Inject]
        void InjectService(IContentService contentService, IApplicationService applicationService, ServiceRunner serviceRunner)
        {
            _applicationService = applicationService;
            _serviceRunner = serviceRunner;
            _contentService = contentService;
        }
        /// <summary>
        /// Reads _id and the current text at call time, so a retry sends whatever the field holds
        /// then.
        /// </summary>
        void QuestionReport()
        {
            ServiceResponse serviceResponse = null;
            _serviceRunner.Run(_contentService.ReportInformativeGame(_id, _description, _response => serviceResponse = _response)).onFinish = delegate
            {
                // A response the runner has already handled leaves the dialog open and takes no
                // further action.
                if (serviceResponse.isHandled)
                {
                    return true;
                }
                if (serviceResponse.isSucceeded)
                {
                    Close();
                    return true;
                }
                // Retry resends only after an unreachable connection; any other failure restarts
                // the application.
                var messageBoxResult = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                messageBoxResult.onRetry = delegate
                {
                    if (serviceResponse.isInternetNotReachable)
                    {
                        QuestionReport();
                    }
                    else
                    {
                        _applicationService.Restart();
                    }
                };
                messageBoxResult.onQuit = delegate
                {
                    _applicationService.Quit();
                };
                return true;
            };
        }
    }
}
