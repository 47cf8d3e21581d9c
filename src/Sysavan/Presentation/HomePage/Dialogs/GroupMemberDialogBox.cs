/*
 * Shows a dialog for one member of the current group and lets the viewer open that member's
 * profile, promote, demote or kick them, depending on both users' roles. Open stores the target's
 * data and fills userInfoView. UpdateButtons then turns the viewer's role, read from
 * IGroupService, and the target's role into a bit mask, and buttonFlags uses that mask to show or
 * hide each button. Every click goes through OnButtonClick, which records selectedButton, raises
 * the matching click event and starts the action; promoting an Officer as Leader, and every kick,
 * first pass through a yes/no MessageBox. Each server action runs through ServiceRunner and ends
 * by closing the dialog, raising a done or failure event, or prompting to retry, restart or quit.
 */
using System;
using Sysavan.Core.Attributes;
using Sysavan.Core.Dialogs;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Presentation.Avatars;
using Sysavan.Presentation.HomePage.Statistics.Stats;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Groups;
using Sysavan.Services.Models.Users;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Dialogs
{
    public class GroupMemberDialogBox : DialogBox
    {
        /// <summary>
        /// Mask of every button: 1|2|4|8|16 = 0x1F. The single-bit constants below are combined
        /// with | in UpdateButtons and tested with &amp; in buttonFlags and Escape.
        /// </summary>
        public const int BTN_ALL_BUTTONS = 0x1F;
        public const int BTN_CANCEL = 0x10;
        public const int BTN_DEMOTE = 4;
        public const int BTN_KICK = 8;
        public const int BTN_NONE = 0;
        public const int BTN_PROFILE = 1;
        public const int BTN_PROMOTE = 2;

        public UserInfoView userInfoView;

        [Header("Buttons")]
        public Button cancelButton;
        public Button demoteButton;
        public TextMeshProUGUI demoteButtonText;
        public Button kickButton;
        public Button profileButton;
        public Button promoteButton;
        public TextMeshProUGUI promoteButtonText;

        IApplicationService _applicationService;

        int _buttonFlags;
        DiContainer _diContainer;
        IGroupService _groupService;
        ServiceRunner _serviceRunner;
        IUsersService _userService;

        /// <summary>
        /// Setting the mask shows each button whose bit is set and hides the rest. For example,
        /// 0x19 (PROFILE|KICK|CANCEL) hides promote and demote. Button references left unassigned
        /// are skipped by the null-conditional calls.
        /// </summary>
        public virtual int buttonFlags { get => _buttonFlags; set {
            _buttonFlags = value;

            profileButton?.gameObject.SetActive((value & BTN_PROFILE) != 0);
            promoteButton?.gameObject.SetActive((value & BTN_PROMOTE) != 0);
            demoteButton?.gameObject.SetActive((value & BTN_DEMOTE) != 0);
            kickButton?.gameObject.SetActive((value & BTN_KICK) != 0);
            cancelButton?.gameObject.SetActive((value & BTN_CANCEL) != 0);
        } }
        /// <summary>
        /// Last button handled by OnButtonClick, as one of the BTN_ constants, or BTN_NONE for an
        /// unknown sender.
        /// </summary>
        public int selectedButton { get; protected set; }
        /// <summary>
        /// Target user's data as passed to Open. targetUserRole is also overwritten after a
        /// successful promote or demote, so a retry or a second click starts from the new role.
        /// </summary>
        public string targetUserAvatar { get; private set; }
        public string targetUserDisplayName { get; private set; }
        public long targetUserId { get; private set; }
        public int targetUserLevel { get; private set; }
        public GroupRole targetUserRole { get; private set; }
        public int targetUserScore { get; private set; }

        GroupDataServiceOutput currentUserGroup => _groupService.currentGroup;
        /// <summary>
        /// Viewer's group and role, read from IGroupService on every access. When the role is null,
        /// every role comparison below is false.
        /// </summary>
        GroupRole? currentUserGroupRole => _groupService.currentGroupUserRole;

        /// <summary>
        /// Click events fire before the action starts. The Done events fire only after the server
        /// reports success. onUserNotFoundInGroup and onPermissionNotAllowed report the NotFound
        /// and PermissionNotAllowed result codes of promote, demote and kick.
        /// </summary>
        public event Action onDemoteButtonClick;
        public event Action onDemoteDone;
        public event Action onKickButtonClick;
        public event Action onKickDone;
        public event Action onPermissionNotAllowed;
        public event Action onProfileButtonClick;
        public event Action onPromoteButtonClick;
        public event Action onPromoteDone;
        public event Action onUserNotFoundInGroup;

        /// <summary>
        /// Escape acts as a cancel click only while the cancel bit is set; otherwise the key is
        /// ignored.
        /// </summary>
        public override void Escape()
        {
            if ((buttonFlags & BTN_CANCEL) != 0)
            {
                base.Escape();
                OnButtonClick(cancelButton);
            }
        }
        /// <summary>
        /// Called by Zenject. All of these services must be set before Open or any button action,
        /// because UpdateButtons and the actions use them directly.
        /// </summary>
        [Inject]
        public void InjectServices
        (
            ServiceRunner serviceRunner,
            DiContainer diContainer,
            IGroupService groupService,
            IUsersService usersService,
            IApplicationService applicationService
        )
        {
            _serviceRunner = serviceRunner;
            _diContainer = diContainer;
            _groupService = groupService;
            _userService = usersService;
            _applicationService = applicationService;
        }
        /// <summary>
        /// Stores the target's data and fills userInfoView before opening. UpdateButtons runs
        /// before Open so the dialog appears with the right buttons and labels. avatarPartIds goes
        /// only to the view, while avatar is only stored. Returns this so calls can be chained.
        /// </summary>
        public GroupMemberDialogBox Open(string title, long userId, string displayName, string avatarPartIds, int level, int score, string avatar, GroupRole groupRole)
        {
            this.title = title;
            targetUserId = userId;
            targetUserDisplayName = displayName;
            targetUserLevel = level;
            targetUserScore = score;
            targetUserAvatar = avatar;
            targetUserRole = groupRole;

            userInfoView.Set(userId, displayName, avatarPartIds, 0f, level, score);

            UpdateButtons();

            Open();

            return this;
        }

        /// <summary>
        /// Wires each button to OnButtonClick so clicks and Escape share one path; a button left
        /// unassigned gets no listener.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            profileButton?.onClick.AddListener(() => OnButtonClick(profileButton));
            promoteButton?.onClick.AddListener(() => OnButtonClick(promoteButton));
            demoteButton?.onClick.AddListener(() => OnButtonClick(demoteButton));
            kickButton?.onClick.AddListener(() => OnButtonClick(kickButton));
            cancelButton?.onClick.AddListener(() => OnButtonClick(cancelButton));
        }
        protected virtual void OnButtonClick(Button sender)
        {
            AudioPlayer.instance.Play("AudioClick");

            if (sender == profileButton)
            {
                selectedButton = BTN_PROFILE;
                onProfileButtonClick?.Invoke();
                ShowUserProfile();
            }
            else if (sender == promoteButton)
            {
                selectedButton = BTN_PROMOTE;
                onPromoteButtonClick?.Invoke();

                // Promoting an Officer makes them Leader (see Promote), so only that case, seen by
                // a Leader, asks for confirmation first. Member to Officer runs at once.
                if (currentUserGroupRole == GroupRole.Leader && targetUserRole == GroupRole.Officer)
                {
                    PromptConfirmation(Promote);
                }
                else
                {
                    Promote();
                }
            }
            else if (sender == demoteButton)
            {
                selectedButton = BTN_DEMOTE;
                onDemoteButtonClick?.Invoke();
                Demote();
            }
            else if (sender == kickButton)
            {
                selectedButton = BTN_KICK;
                onKickButtonClick?.Invoke();
                // A kick always asks for confirmation before any request is sent.
                PromptConfirmation(Kick);
            }
            else if (sender == cancelButton)
            {
                selectedButton = BTN_CANCEL;
                Close();
            }
            else
            {
                selectedButton = BTN_NONE;
            }
        }

        /// <summary>
        /// Fetches the ProfileDialogBox by name and injects the container into its GameObject, so
        /// its [Inject] methods receive their services before Open is called on it.
        /// </summary>
        ProfileDialogBox CreateProfileDialogBox()
        {
            var dialogBox = DialogBoxManager.Get<ProfileDialogBox>("ProfileDialogBox");

            _diContainer.InjectGameObject(dialogBox.gameObject);

            return dialogBox;
        }
        void Demote()
        {
            // Only an Officer can be demoted, and only to Member; any other role returns without a
            // request.
            if (targetUserRole != GroupRole.Officer)
                return;

            var targetNewRole = GroupRole.Member;

            ServiceResponse response = null;

            // The service callback stores the response in the local variable, and the onFinish
            // handler reads it. The handler checks isHandled first, then success, then the two
            // known failure codes, and sends anything else to a retry-or-quit prompt. It returns
            // true in every branch.
            _serviceRunner.Run(_groupService.ChangeGroupRole(targetNewRole, targetUserId, _response => response = _response)).onFinish = () =>
            {
                // A response the runner has already handled closes this dialog instead of being
                // reported.
                if (response.isHandled)
                {
                    Close();
                }
                else if (response.isSucceeded)
                {
                    targetUserRole = targetNewRole;

                    onDemoteDone?.Invoke();
                }
                else if (response.resultCode == ApiResultCode.NotFound)
                {
                    onUserNotFoundInGroup?.Invoke();
                }
                else if (response.resultCode == ApiResultCode.PermissionNotAllowed)
                {
                    onPermissionNotAllowed?.Invoke();
                }
                else
                {
                    // Retry re-runs the demotion only when the failure was an unreachable
                    // connection; any other failure restarts the application, and Quit ends it.
                    var promptResult = _serviceRunner.Prompt(response, RetryMode.RetryOrQuit);

                    promptResult.onRetry = () =>
                    {
                        if (response.isInternetNotReachable)
                        {
                            Demote();
                        }
                        else
                        {
                            _applicationService.Restart();
                        }
                    };
                    promptResult.onQuit = _applicationService.Quit;
                }

                return true;
            };
        }
        /// <summary>
        /// Loads the stats for userId and passes them to onDone only on success. A failure shows a
        /// retry-or-cancel prompt whose retry calls this method again with the same arguments;
        /// cancel has no handler, so nothing follows it.
        /// </summary>
        void GetUserProfile(long userId, Action<UserStatsServiceOutput> onDone)
        {
            ServiceResponse<UserStatsServiceOutput> response = null;

            _serviceRunner.Run(_userService.GetUserStats(userId, _response => response = _response)).onFinish = () =>
            {
                if (response.isHandled)
                {
                    Close();
                }
                else if (response.isSucceeded)
                {
                    onDone(response.output);
                }
                else
                {
                    var promptResult = _serviceRunner.Prompt(response, RetryMode.RetryOrCancel);

                    promptResult.onRetry = () => GetUserProfile(userId, onDone);
                }

                return true;
            };
        }
        void Kick()
        {
            // The Leader can't be kicked, so the request is skipped for that role. Results map as
            // in Demote, with onKickDone raised on success.
            if (targetUserRole == GroupRole.Leader)
                return;

            ServiceResponse response = null;

            _serviceRunner.Run(_groupService.Kick(targetUserId, _response => response = _response)).onFinish = () =>
            {
                if (response.isHandled)
                {
                    Close();
                }
                else if (response.isSucceeded)
                {
                    onKickDone?.Invoke();
                }
                else if (response.resultCode == ApiResultCode.NotFound)
                {
                    onUserNotFoundInGroup?.Invoke();
                }
                else if (response.resultCode == ApiResultCode.PermissionNotAllowed)
                {
                    onPermissionNotAllowed?.Invoke();
                }
                else
                {
                    var promptResult = _serviceRunner.Prompt(response, RetryMode.RetryOrQuit);

                    promptResult.onRetry = () =>
                    {
                        if (response.isInternetNotReachable)
                        {
                            Kick();
                        }
                        else
                        {
                            _applicationService.Restart();
                        }
                    };
                    promptResult.onQuit = _applicationService.Quit;
                }

                return true;
            };
        }
        void Promote()
        {
            // Raises the target one step: Member becomes Officer, and any other non-Leader role
            // becomes Leader. For example, an Officer promoted by the Leader becomes Leader. A
            // Leader target returns without a request.
            if (targetUserRole == GroupRole.Leader)
                return;

            var targetNewRole = targetUserRole == GroupRole.Member ? GroupRole.Officer : GroupRole.Leader;

            ServiceResponse response = null;

            _serviceRunner.Run(_groupService.ChangeGroupRole(targetNewRole, targetUserId, _response => response = _response)).onFinish = () =>
            {
                if (response.isHandled)
                {
                    Close();
                }
                else if (response.isSucceeded)
                {
                    // Recording the new role means a retry or another click computes the next step
                    // from it.
                    targetUserRole = targetNewRole;

                    onPromoteDone?.Invoke();
                }
                else if (response.resultCode == ApiResultCode.NotFound)
                {
                    onUserNotFoundInGroup?.Invoke();
                }
                else if (response.resultCode == ApiResultCode.PermissionNotAllowed)
                {
                    onPermissionNotAllowed?.Invoke();
                }
                else
                {
                    var promptResult = _serviceRunner.Prompt(response, RetryMode.RetryOrQuit);

                    promptResult.onRetry = () =>
                    {
                        if (response.isInternetNotReachable)
                        {
                            Promote();
                        }
                        else
                        {
                            _applicationService.Restart();
                        }
                    };
                    promptResult.onQuit = _applicationService.Quit;
                }

                return true;
            };
        }
        /// <summary>
        /// Opens a MessageBox and runs onDone only when it closes with Yes; any other choice drops
        /// the action.
        /// </summary>
        void PromptConfirmation(Action onDone)
        {
            var messageBox = DialogBoxManager.Get<MessageBox>();

            void onClose(DialogBox dialogBox)
            {
                if ((dialogBox as MessageBox).selectedButton == MessageBox.Button.Yes)
                {
                    onDone();
                }
            }

            messageBox.Open("هشدار", "مطمئنی؟", 14, MessageType.Error).onClose += onClose;
        }
        /// <summary>
        /// Fetches the target's stats first and opens a ProfileDialogBox with them only after a
        /// successful load.
        /// </summary>
        void ShowUserProfile()
        {
            void onFinish(UserStatsServiceOutput userProfile)
            {
                CreateProfileDialogBox()
                .Open(userProfile);
            }

            GetUserProfile(targetUserId, onFinish);
        }
        void UpdateButtons()
        {
            // Profile and cancel are always shown. Leader viewing an Officer gives 1|16|2|4|8 =
            // 0x1F, every button. Leader viewing a Member gives 0x1B, with no demote. Officer
            // viewing a Member gives 0x19, kick only. Any other pair, including a viewer with no
            // role, gives 0x11.
            var flags = BTN_PROFILE | BTN_CANCEL;

            if (currentUserGroupRole == GroupRole.Leader)
            {
                if (targetUserRole == GroupRole.Officer)
                {
                    flags |= BTN_PROMOTE | BTN_DEMOTE | BTN_KICK;

                    // Labels are set only where their button is shown; a hidden button keeps
                    // whatever text it had.
                    promoteButtonText.text = "واگذاری مدیریت";
                    demoteButtonText.text = $"تنزل به {GroupRole.Member.GetDisplayName()}";
                }
                else if (targetUserRole == GroupRole.Member)
                {
                    flags |= BTN_PROMOTE | BTN_KICK;

                    promoteButtonText.text = $"ارتقا به {GroupRole.Officer.GetDisplayName()}";
                }
            }

            if (currentUserGroupRole == GroupRole.Officer && targetUserRole == GroupRole.Member)
            {
                flags |= BTN_KICK;
            }

            buttonFlags = flags;
        }
    }
}
