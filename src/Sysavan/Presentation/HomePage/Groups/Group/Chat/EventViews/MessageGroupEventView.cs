/*
 * Base view for chat events that carry a user's message, leaving the message body to subclasses
 * through SetMessage. Set resolves who wrote the message and hands that author to SetMessage. It
 * then fills the date and decides whether the delete and report buttons appear and what they do.
 * Those buttons ask for confirmation in a message box before calling Delete or Report, which send
 * the request through the injected ServiceRunner and react to the server result code in its
 * onFinish callback. InjectServices must have run before Set or any click, since subclass
 * SetMessage code and both request paths use the injected services.
 */
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Groups.Events;
using Sysavan.Core.Attributes;
using Sysavan.Core.Dialogs;
using Sysavan.Services.Models.Groups;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Groups.Group.Chat.EventViews
{
    public abstract class MessageGroupEventView : GroupEventView
    {
        //Button
        public Button deleteButton;
        public Button reportButton;

        //Services
        protected IMessagingService messagingService;
        IApplicationService _applicationService;
        ServiceRunner _serviceRunner;

        //Properties
        public new MessageGroupEvent data => (MessageGroupEvent) base.data;

        //Injections
        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IMessagingService messagingService, IApplicationService applicationService)
        {
            _serviceRunner = serviceRunner;
            this.messagingService = messagingService;
            _applicationService = applicationService;
        }

        //Methods
        protected abstract void SetMessage(GroupDetailsMemberServiceOutput user, bool isCurrentUser);

        /// <summary>
        /// Only the date text is refreshed here; the author and buttons keep what the last Set call
        /// gave them.
        /// </summary>
        public override void RefreshCellView()
        {
            SetCreatedDate(groupEvent.createdDate, dateText);
        }

        public override void Set(GroupEventServiceOutput groupEvent)
        {
            this.groupEvent = groupEvent;
            // The author is looked up among known group members; when not found, a member record
            // is built from the user data embedded in the event itself.
            var isCurrentUser = IsCurrentUser(data.user.id);
            var user = GetUser(data.user.id) ?? new GroupDetailsMemberServiceOutput
            {
                avatarPartIds = data.user.avatarPartIds,
                displayName = data.user.displayName,
                role = data.user.role,
                level = data.user.level,
                id = data.user.id
            };
            // For the viewer's own message, avatar, name and level come from the account data
            // instead of the copy stored with the event.
            if (isCurrentUser)
            {
                user.avatarPartIds = accountService.data.avatarPartIds;
                user.displayName = accountService.data.displayName;
                user.level = accountService.data.level;
            }

            SetMessage(user, isCurrentUser);
            SetCreatedDate(groupEvent.createdDate, dateText);
            UpdateDeleteButton();
            UpdateReportButton();
        }

        /// <summary>
        /// Deletes this message on the server. A handled response needs nothing more, and success
        /// or AlreadyDone both dismiss the view. A permission error shows a fixed prompt and raises
        /// onPermissionNotAllowed, and any other error gets a retry-or-quit prompt.
        /// </summary>
        protected void Delete()
        {
            ServiceResponse serviceResponse = null;

            _serviceRunner.Run(groupService.DeleteMessage(id, response => serviceResponse = response)).onFinish = () =>
            {
                if (serviceResponse.isHandled)
                {
                    return true;
                }

                if (serviceResponse.isSucceeded || serviceResponse.resultCode == ApiResultCode.AlreadyDone)
                {
                    Dismiss();
                    return true;
                }

                MessageBoxResult result;
                switch (serviceResponse.resultCode)
                {
                    case ApiResultCode.PermissionNotAllowed:
                        result = _serviceRunner.Prompt("دسترسی این کار رو نداری");
                        onPermissionNotAllowed?.Invoke();
                        break;
                    default:
                        result = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                        break;
                }

                // Retry re-sends the request only when the failure was lost connectivity; for any
                // other failure, retry restarts the application.
                result.onRetry = () =>
                {
                    if (serviceResponse.isInternetNotReachable)
                    {
                        Delete();
                        return;
                    }

                    _applicationService.Restart();
                };
                result.onQuit = _applicationService.Quit;
                return true;
            };
        }

        /// <summary>
        /// No user dialog is opened for the viewer's own message, and callers receive null in that
        /// case.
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
        /// Reports this message. Unlike Delete, success leaves the view in place and only
        /// AlreadyDone dismisses it. ChatAlreadyReported gets its own fixed prompt instead of the
        /// generic retry-or-quit one.
        /// </summary>
        protected void Report()
        {
            ServiceResponse serviceResponse = null;

            _serviceRunner.Run(groupService.ReportMessage(id, response => serviceResponse = response)).onFinish = () =>
            {
                if (serviceResponse.isHandled)
                {
                    return true;
                }

                if (serviceResponse.isSucceeded)
                {
                    return true;
                }

                if (serviceResponse.resultCode == ApiResultCode.AlreadyDone)
                {
                    Dismiss();
                    return true;
                }

                MessageBoxResult result;
                switch (serviceResponse.resultCode)
                {
                    case ApiResultCode.ChatAlreadyReported:
                        result = _serviceRunner.Prompt("قبلا گزارش شده");
                        break;
                    default:
                        result = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                        break;
                }

                // Same retry rule as Delete: re-send on lost connectivity, otherwise restart the
                // application.
                result.onRetry = () =>
                {
                    if (serviceResponse.isInternetNotReachable)
                    {
                        Report();
                        return;
                    }

                    _applicationService.Restart();
                };
                result.onQuit = _applicationService.Quit;
                return true;
            };
        }

        void UpdateDeleteButton()
        {

            // The author's role comes from the group member list when present, else from the
            // event's embedded user data.
            var isCurrentUser = IsCurrentUser(data.user.id);
            var user = GetUser(data.user.id);
            var role = user == null ? data.user.role : user.role;
            // The button is shown for the author, or when the viewer's role compares lower than
            // the author's role in the enum ordering. If the viewer's role is null, the lifted
            // comparison is false, so only the author sees the button.
            var displayDeleteMessageButton = isCurrentUser || groupService.currentGroupUserRole < role;
            deleteButton.gameObject.SetActive(displayDeleteMessageButton);

            // Listeners are replaced only while the button is visible; clearing before adding
            // keeps repeated Set calls from stacking delete handlers.
            if (deleteButton.gameObject.activeSelf)
            {
                deleteButton.onClick.RemoveAllListeners();
                deleteButton.onClick.AddListener(() =>
                {
                    AudioPlayer.instance.Play("AudioClick");
                    (DialogBoxManager.Get<MessageBox>()
                        .Open("هشدار", "مطمئنی که می‌خوای پاک کنی؟", 14))
                        .onClose += (dialog) =>
                                    {
                                        // Any selection other than Yes cancels the delete.
                                        if ((dialog as MessageBox).selectedButton != MessageBox.Button.Yes)
                                            return;
                                        Delete();
                                    };
                });
            }
        }

        void UpdateReportButton()
        {
            if (!reportButton)
            {
                return;
            }

            var isCurrentUser = IsCurrentUser(data.user.id);

            // Users cannot report their own messages, so the button is hidden for them.
            if (isCurrentUser)
            {
                reportButton.gameObject.SetActive(false);
                return;
            }

            if (!reportButton.gameObject.activeSelf)
            {
                reportButton.gameObject.SetActive(true);
            }

            var user = GetUser(data.user.id);
            reportButton.onClick.RemoveAllListeners();
            reportButton.onClick.AddListener(() =>
            {
                AudioPlayer.instance.Play("AudioClick");
                (DialogBoxManager.Get<MessageBox>()
                    .Open("هشدار", "مطمئنی که می‌خوای گزارش بدی؟", 14))
                    .onClose += (dialog) =>
                                {
                                    // Only a Yes selection goes on to Report.
                                    if ((dialog as MessageBox).selectedButton != MessageBox.Button.Yes)
                                        return;
                                    Report();
                                };
            });
        }
    }
}
