/*
 * Shows a request from a user to join the current group, with the user's message and accept and
 * decline buttons. Set fills the caption and message and shows the buttons only to viewers whose
 * group role is not Member. Each button calls RespondRequest, which sends the decision through the
 * injected ServiceRunner and dismisses the view once the server has settled the request.
 */
using Sysavan.Core;
using Sysavan.Core.Attributes;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Groups;
using Sysavan.Services.Models.Groups.Events;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Groups.Group.Chat.EventViews
{
    public class RequestJoinGroupEventView : GroupEventView
    {
        public float minHeight = 188;

        //Views
        public Button acceptButton;
        public Button declineButton;
        public TextMeshProUGUI requestMessageText;

        //Services
        IApplicationService _applicationService;
        ServiceRunner _serviceRunner;

        // Properties
        public new RequestJoiningGroupEvent data => (RequestJoiningGroupEvent) base.data;

        //Injections
        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IApplicationService applicationService)
        {
            _serviceRunner = serviceRunner;
            _applicationService = applicationService;
        }

        //Methods
        public override void Set(GroupEventServiceOutput groupEvent)
        {
            base.Set(groupEvent);
            captionText.text = $"{ResolveDisplayName(data.user.id, data.user.displayName)} درخواست عضویت داد";
            requestMessageText.text = data.message.StripSurrogatePairs();
            // Plain members cannot answer join requests, so both buttons are hidden for them. The
            // viewer's group role must be known here, since Value is read directly.
            acceptButton.gameObject.SetActive(groupService.currentGroupUserRole.Value != GroupRole.Member);
            declineButton.gameObject.SetActive(groupService.currentGroupUserRole.Value != GroupRole.Member);
            //Accept Button
            acceptButton.onClick.RemoveAllListeners();
            acceptButton.onClick.AddListener(() =>
            {
                RespondRequest(true);
                AudioPlayer.instance.Play("AudioClick");
            });

            //Decline Button
            declineButton.onClick.RemoveAllListeners();
            declineButton.onClick.AddListener(() =>
            {
                RespondRequest(false);
                AudioPlayer.instance.Play("AudioClick");
            });
        }

        /// <summary>
        /// No user dialog opens for the viewer's own request; null is returned instead.
        /// </summary>
        protected override UserDialogBox OpenUserDialogBox()
        {
            if (IsCurrentUser(data.user.id))
            {
                return null;
            }

            return base.OpenUserDialogBox().Open("کاربر", data.user.id);
        }

        /// <summary>
        /// Sends accept or decline for this request. Success and AlreadyDone both dismiss the view
        /// without a prompt. A permission error prompts and raises onPermissionNotAllowed, a full
        /// group gets its own prompt, and anything else gets retry-or-quit.
        /// </summary>
        void RespondRequest(bool accept)
        {
            ServiceResponse serviceResponse = null;

            _serviceRunner.Run(groupService.SetJoiningResult(accept, id, response => serviceResponse = response)).onFinish = () =>
            {
                if (serviceResponse.isHandled)
                {
                    return true;
                }

                if (serviceResponse.isSucceeded)
                {
                    Dismiss();
                    return true;
                }

                MessageBoxResult result;
                switch (serviceResponse.resultCode)
                {
                    // AlreadyDone leads to no prompt and no retry handlers, as in the success
                    // path.
                    case ApiResultCode.AlreadyDone:
                        Dismiss();
                        return true;
                    case ApiResultCode.PermissionNotAllowed:
                        result = _serviceRunner.Prompt("دسترسی این کار رو نداری");
                        onPermissionNotAllowed?.Invoke();
                        break;
                    case ApiResultCode.Full:
                        result = _serviceRunner.Prompt("ظرفیت این گروه پر شده");
                        break;
                    default:
                        result = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                        break;
                }

                // Retry repeats the same accept or decline only after lost connectivity; for other
                // failures it restarts the application, and Quit exits it.
                result.onRetry = () =>
                {
                    if (serviceResponse.isInternetNotReachable)
                    {
                        RespondRequest(accept);
                        return;
                    }

                    _applicationService.Restart();
                };
                result.onQuit = _applicationService.Quit;
                return true;
            };
        }
    }
}
