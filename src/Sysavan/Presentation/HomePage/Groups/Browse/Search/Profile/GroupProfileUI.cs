/*
 * Runs the profile page of one group. Open stores the group record and Refresh fills the texts,
 * the member list and the buttons. Which buttons appear depends on viewMode, which compares the
 * account's current group with the shown one. Join, request, leave and detail reload calls go
 * through ServiceRunner; the response is captured by a callback and read in onFinish. Some
 * failures show a prompt and then reload the details, and others close the page and raise an event
 * for the owner. rolesChanged is reset on Open and set whenever a role may have changed.
 */
namespace Sysavan.Presentation.HomePage.Groups.Browse.Search.Profile {

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Sysavan.Services.Models.Groups;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services.Infrastructure;
using TMPro;
using System;
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Domain.Enums;
using Sysavan.Services;
using Sysavan.Core.Attributes;
using Sysavan.Presentation.GroupViews;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.HomePage;
using Sysavan.Presentation.Avatars;
using Sysavan.Presentation.HomePage.Groups.Browse.Editor;
using Sysavan.Presentation.HomePage.Dialogs; 
using Sysavan.Presentation.Applications;

public class GroupProfileUI : Page 
{
    public TextMeshProUGUI descriptionText;
    public Button editButton;
    public GroupEditorUI groupEditorUI;
    public GroupInfoView groupInfoView;
    public HomePageUI homePageUI;
    public Button joinButton;
    public TextMeshProUGUI joiningStateText;
    public Button leaveButton;
    public TextMeshProUGUI minLevelToJoinText;
    public TextMeshProUGUI minScoreToJoinText;
    public TextMeshProUGUI provinceText;
    public Button requestJoinButton; 
    public GroupProfileScrollController scrollController;
    public TextMeshProUGUI uniqueIdText;
    public TextMeshProUGUI winsText;

    public bool rolesChanged { get; private set; }
    public GroupProfileViewMode viewMode
    {
        // With no current group, the account may join. With a different current group it can only
        // view, and with this same group it gets the member-management and edit controls.
        get
        {
            var currentGroup = _groupService.currentGroup;
            if(currentGroup == null)
                return GroupProfileViewMode.ViewAndJoin;

            if(currentGroup.id != this._group.id)
                return GroupProfileViewMode.ViewOnly;

            return GroupProfileViewMode.Edit;
        }
    }

    private IAccountService _accountService;
    private IApplicationService _applicationService;
    private DiContainer _diContainer;
    private GroupDetailsServiceOutput _group;
    private IGroupService _groupService;
    private ServiceRunner _serviceRunner;

    public event Action onGroupEdited;
    public event Action<long> onGroupIsMissing;
    public event Action onJoinedGroup;
    public event Action onLeftGroup;
    public event Action onYouAreInAnotherGroup;

    [Inject]
    public void InjectServices(
        ServiceRunner serviceRunner,
        IAccountService accountService,
        IGroupService groupService,
        IApplicationService applicationService,
        DiContainer diContainer)
    {
        _serviceRunner = serviceRunner;
        _accountService = accountService;
        _groupService = groupService;
        _applicationService = applicationService;
        _diContainer = diContainer;
    }   

    private void CheckIfRequestJoinGroup()
    {
        // Opens the dialog for a join-request message. Sending it runs RequestJoinGroup with that
        // text, and a success message box follows.
        var dialogBox = DialogBoxManager.Get<RequestJoiningDialogBox>("RequestJoiningDialogBox").Open();
        // Lowers the dialog canvas's sorting order by one. The same is done in
        // CreateGroupMemberDialogBox and CreateUserDialogBox.
        dialogBox.GetComponent<Canvas>().sortingOrder -= 1;
        dialogBox.onSendButtonClick += () =>
        {
            RequestJoinGroup(dialogBox.requestMessage, () =>
            {
               DialogBoxManager.Get<MessageBox>(null).Open("", "انجام شد", 9, MessageType.None);
            });
        };
    }

    private GroupMemberDialogBox CreateGroupMemberDialogBox()
    {
        var dialogBox = DialogBoxManager.Get<GroupMemberDialogBox>("GroupMemberDialogBox");
        // Injects services into the dialog's GameObject before it is opened, so its own service
        // calls work.
        _diContainer.InjectGameObject(dialogBox.gameObject);
        dialogBox.GetComponent<Canvas>().sortingOrder -= 1;

        return dialogBox;
    }    

    private UserDialogBox CreateUserDialogBox()
    {
        var dialogBox = DialogBoxManager.Get<UserDialogBox>("UserDialogBox");
        _diContainer.InjectGameObject(dialogBox.gameObject);
        dialogBox.GetComponent<Canvas>().sortingOrder -= 1;

        return dialogBox;
    }   

    private void EditGroup()
    {
        // Passes the current values to the editor and hides this page. The editor reports back
        // through onEditedGroup, which is handled by GroupEditorUI_OnEditedGroup.
        groupEditorUI.Open(
            parent: this,
            title: _group.title,
            description: _group.description,
            badgeId: _group.badge,
            joinState: _group.joiningState,
            province: _group.province,
            minLevel: _group.minLevelToJoin,
            minScore: _group.minScoreToJoin
        );
        gameObject.SetActive(false);
    }

    private void GroupEditorUI_OnEditedGroup()
    {
        // Copies the edited fields into the cached record instead of fetching it again.
        // Refresh(false) then leaves the member list unchanged.
        _group.title = groupEditorUI.title;
        _group.description = groupEditorUI.description;
        _group.badge = groupEditorUI.badgeId;
        _group.joiningState = groupEditorUI.joinState;
        _group.province = groupEditorUI.province;
        _group.minLevelToJoin = groupEditorUI.minLevel;
        _group.minScoreToJoin = groupEditorUI.minScore;
        Refresh(false);
        onGroupEdited?.Invoke();
    }

    private void InitializeMemberListView()
    {
        // In Edit mode a tap opens the management dialog. Otherwise it opens a read-only user
        // dialog. The signed-in account's own row never reaches here, because it has no click
        // listener.
        scrollController.onClick += (item) =>
        {
            AudioPlayer.instance.Play("AudioClick");
            if (viewMode == GroupProfileViewMode.Edit)
            {
                OpenGroupMemberDialogBox(item);
                return;
            }
            CreateUserDialogBox().Open("کاربر", item.id, item.displayName, item.avatarPartIds, item.level, item.score, 15);
        };
    } 

    private void JoinGroup()
    {
        // Filled by the Join callback and read only inside onFinish, after the task has completed.
        ServiceResponse serviceResponse = null;

        var serviceTask = _serviceRunner.Run(
                _groupService.Join(
                    _group.id,
                    response => serviceResponse = response
                ),
                false,
                AsyncTaskPriority.High);

        serviceTask.onFinish = () =>
        {
            // Each onFinish block checks isHandled first and returns true on every branch.
            if (serviceResponse.isHandled)
                return true;

            if (serviceResponse.isSucceeded)
            {
                Close();
                onJoinedGroup?.Invoke();
                return true;
            }
            
            // Shows an error prompt, then raises onYouAreInAnotherGroup when the prompt closes.
            if(serviceResponse.resultCode == ApiResultCode.YouAreInAnotherGroup)
            {
                _serviceRunner.Prompt(
                    "درخواست قبلیت برای عضویت به گروه پذیرفته شد",
                    RetryMode.NoRetry,
                    MessageType.Error
                ).onClose = () => 
                { 
                    onYouAreInAnotherGroup?.Invoke();
                };
                return true;
            }

            MessageBoxResult messageBoxResult = null;
            // These four results mean the group's entry rules or capacity blocked the join. For
            // example, Full shows its prompt, and closing it runs UpdateGroupDetails, so the page
            // shows the group's current state.
            switch (serviceResponse.resultCode)
            {
                case ApiResultCode.Full:
                    messageBoxResult = _serviceRunner.Prompt("ظرفیت این گروه پر شده", RetryMode.NoRetry, MessageType.Error);
                    break;

                case ApiResultCode.InsufficientLevel:
                    messageBoxResult = _serviceRunner.Prompt("برای عضویت باید سطحت بالاتر باشه", RetryMode.NoRetry, MessageType.Error);
                    break; 

                case ApiResultCode.InsufficientScore:
                    messageBoxResult = _serviceRunner.Prompt("برای عضویت باید امتیازت بالاتر باشه", RetryMode.NoRetry, MessageType.Error);
                    break; 

                case ApiResultCode.InvalidGroupJoiningState:
                    messageBoxResult = _serviceRunner.Prompt("وضعیت ورود در گروه تغییر کرده", RetryMode.NoRetry, MessageType.Error);
                    break;
            }

            if (messageBoxResult != null)
            {
                messageBoxResult.onClose = UpdateGroupDetails;
                return true;
            }


            switch (serviceResponse.resultCode)
            {
                // AlreadyDone is handled like a missing group: closing the prompt closes the page
                // and reports the group id through onGroupIsMissing.
                case ApiResultCode.AlreadyDone:
                    messageBoxResult = _serviceRunner.Prompt(
                        "چنین گروهی وجود نداره",
                        RetryMode.NoRetry,
                        MessageType.Error
                    );
                    messageBoxResult.onClose = () =>
                    {
                        Close();
                        onGroupIsMissing?.Invoke(_group.id);
                    };
                    break;

                default:
                    messageBoxResult = _serviceRunner.Prompt(
                        serviceResponse,
                        RetryMode.RetryOrQuit
                    );
                    break;
            }
 
            // Retry runs the join again only when the internet was unreachable. Any other failure
            // restarts the application.
            messageBoxResult.onRetry = () =>
            {
                if (serviceResponse.isInternetNotReachable)
                {
                    JoinGroup();
                    return;
                }

                _applicationService.Restart();
            };

            messageBoxResult.onQuit = _applicationService.Quit;
            return true;
        };
    }   

    private void LeaveGroup()
    {
        // A leader is stopped on the client while others remain. For example, memberCount 3 shows
        // the prompt and returns, and memberCount 1 goes on to the confirmation. A null
        // currentGroup makes the comparison false, so the flow also continues.
        if(_groupService.currentGroupUserRole == GroupRole.Leader)
        {
            if(_groupService.currentGroup?.memberCount > 1)
            {
                _serviceRunner.Prompt(
                    "تا زمانی که کاربر دیگه‌ای در گروه باشه مدیر گروه نمی‌تونه از گروه خارج بشه",
                    RetryMode.NoRetry,
                    MessageType.Error
                );
                return;
            }
        }

        var messageBox = DialogBoxManager.Get<MessageBox>(null).Open("هشدار", "مطمئنی؟", 14, MessageType.Warning);
        messageBox.onClose += (DialogBox dialogBox) =>
        {
            var button = (dialogBox as MessageBox).selectedButton;

            // Only a selectedButton value of 2 goes ahead with leaving.
            if (button != 2)
                return;

            ServiceResponse serviceResponse = null;
            var serviceTask = _serviceRunner.Run(
                    _groupService.Leave(
                        response => serviceResponse = response
                    ),
                    false,
                    AsyncTaskPriority.High);

            serviceTask.onFinish = () =>
            {
                if (serviceResponse.isHandled)
                    return true;

                if (serviceResponse.isSucceeded)
                {
                    Close();
                    onLeftGroup?.Invoke();
                    return true;
                }

                // The server can still refuse with PermissionNotAllowed, which shows the same
                // prompt as the client-side check.
                if(serviceResponse.resultCode == ApiResultCode.PermissionNotAllowed)
                {
                     _serviceRunner.Prompt(
                        "تا زمانی که کاربر دیگه‌ای در گروه باشه مدیر گروه نمی‌تونه از گروه خارج بشه",
                        RetryMode.NoRetry,
                        MessageType.Error
                    );
                    return true; 
                } 

                var result = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                result.onRetry = () =>
                {
                    // Retrying calls LeaveGroup again, so the leader check and the confirmation
                    // box run again before the request.
                    if (serviceResponse.isInternetNotReachable)
                    {
                        LeaveGroup();
                        return;
                    }

                    _applicationService.Restart();
                };

                result.onQuit = _applicationService.Quit;
                return true;
            };
        };
    }

    private void OnPermissionNotAllowed()
    {
        // Fetches fresh details and flags rolesChanged, because the account's role may have
        // changed elsewhere.
        UpdateGroupDetails();
        rolesChanged = true;
    } 

    private void OpenGroupMemberDialogBox(GroupDetailsMemberServiceOutput targetMember)
    {
        var dialogBox = CreateGroupMemberDialogBox()
            .Open("", targetMember.id, targetMember.displayName, targetMember.avatarPartIds, targetMember.level, targetMember.score, targetMember.avatarPartIds, targetMember.role);
        // targetMember is the same object held in the scroll controller's data, so changing its
        // role and calling UpdateItem redraws the row. A promotion also changes the signed-in
        // account's own role, so its row is updated from currentGroupUserRole.
        dialogBox.onPromoteDone += () =>
        {
            targetMember.role = dialogBox.targetUserRole;
            scrollController.UpdateItem(targetMember.id);

            var currentUserItem = scrollController.data.Find(member => member.id == _accountService.userId);
            currentUserItem.role = _groupService.currentGroupUserRole.Value;
            scrollController.UpdateItem(currentUserItem.id);

            dialogBox.Close();
            rolesChanged = true;
        };
        dialogBox.onDemoteDone += () =>
        {
            targetMember.role = dialogBox.targetUserRole;
            scrollController.UpdateItem(targetMember.id);
            dialogBox.Close();
            rolesChanged = true;
        };
        // A kick, or a member already gone from the group, removes the row but keeps the scroll
        // position.
        dialogBox.onKickDone += () =>
        {
            scrollController.RemoveItem(targetMember.id);
            dialogBox.Close();
        };
        dialogBox.onUserNotFoundInGroup += () =>
        {
            scrollController.RemoveItem(targetMember.id);
            dialogBox.Close();
        };
        dialogBox.onPermissionNotAllowed += () =>
        {
            dialogBox.Close();
            OnPermissionNotAllowed();
        };
    }    

    private void PopulateMemberListView(List<GroupDetailsMemberServiceOutput> users)
    {
        scrollController.Reload(users);
    }   

    private void Refresh(bool refreshMemberListView)
    { 
        // onlineMemberCount is passed as -1.
        groupInfoView.Set(
            displayName: _group.title,
            badgeId: _group.badge,
            totalScore: _group.totalScore,
            memberCount: _group.memberCount,
            onlineMemberCount: -1
        );
        joiningStateText.text = _group.joiningState.GetDisplayName();
        minLevelToJoinText.text = _group.minLevelToJoin.ToString();
        minScoreToJoinText.text = _group.minScoreToJoin.ToString();
        // A null province leaves the text null.
        provinceText.text = _group.province?.GetDisplayName();
        uniqueIdText.text = _group.uniqueId;
        descriptionText.text = StringUtils.StripSurrogatePairs(_group.description);
        winsText.text = _group.wins.ToString();

        if(refreshMemberListView)
            PopulateMemberListView(_group.members);
         
        // The button flags are set on every refresh, so they follow viewMode and the joining
        // state. For example, a viewer with no group sees joinButton for an Open group and
        // requestJoinButton for a RequestOnly one. editButton also needs a role other than Member.
        joinButton.gameObject.SetActive(viewMode == GroupProfileViewMode.ViewAndJoin && _group.joiningState == GroupJoiningState.Open);
        requestJoinButton.gameObject.SetActive(viewMode == GroupProfileViewMode.ViewAndJoin && _group.joiningState == GroupJoiningState.RequestOnly);
        leaveButton.gameObject.SetActive(viewMode == GroupProfileViewMode.Edit);
        editButton.gameObject.SetActive(viewMode == GroupProfileViewMode.Edit && _groupService.currentGroupUserRole != GroupRole.Member);
    }

    /// <summary>
    /// Handles responses the same way as JoinGroup, but success calls onDone and leaves the page
    /// open. Retry resends the same message.
    /// </summary>
    private void RequestJoinGroup(string message, Action onDone)
    {
        ServiceResponse serviceResponse = null;

        var serviceTask = _serviceRunner.Run(
                _groupService.RequestJoining(
                    _group.id,
                    message,
                    response => serviceResponse = response
                ),
                false,
                AsyncTaskPriority.High);

        serviceTask.onFinish = () =>
        {
            if (serviceResponse.isHandled)
                return true;

            if (serviceResponse.isSucceeded)
            {
                onDone();
                return true;
            }

            if(serviceResponse.resultCode == ApiResultCode.YouAreInAnotherGroup)
            {
                _serviceRunner.Prompt(
                    "درخواست قبلیت برای عضویت به گروه پذیرفته شد",
                    RetryMode.NoRetry,
                    MessageType.Error
                ).onClose = onYouAreInAnotherGroup;
                return true;
            }

            MessageBoxResult messageBoxResult = null;
            switch (serviceResponse.resultCode)
            {
                case ApiResultCode.Full:
                    messageBoxResult = _serviceRunner.Prompt("ظرفیت این گروه پر شده", RetryMode.NoRetry, MessageType.Error);
                    break;

                case ApiResultCode.InsufficientLevel:
                    messageBoxResult = _serviceRunner.Prompt("برای عضویت باید سطحت بالاتر باشه", RetryMode.NoRetry, MessageType.Error);
                    break;

                case ApiResultCode.InsufficientScore:
                    messageBoxResult = _serviceRunner.Prompt("برای عضویت باید امتیازت بالاتر باشه", RetryMode.NoRetry, MessageType.Error);
                    break;

                case ApiResultCode.InvalidGroupJoiningState:
                    messageBoxResult = _serviceRunner.Prompt("وضعیت ورود در گروه تغییر کرده", RetryMode.NoRetry, MessageType.Error);
                    break;
            }

            if (messageBoxResult != null)
            {
                messageBoxResult.onClose = UpdateGroupDetails;
                return true;
            }


            switch (serviceResponse.resultCode)
            {
                case ApiResultCode.AlreadyDone:
                    messageBoxResult = _serviceRunner.Prompt(
                        "چنین گروهی وجود نداره",
                        RetryMode.NoRetry,
                        MessageType.Error
                    );
                    messageBoxResult.onClose = () =>
                    {
                        Close();
                        onGroupIsMissing?.Invoke(_group.id);
                    };
                    break;

                default:
                    messageBoxResult = _serviceRunner.Prompt(
                        serviceResponse,
                        RetryMode.RetryOrQuit
                    );
                    break;
            }

            messageBoxResult.onRetry = () =>
            {
                if (serviceResponse.isInternetNotReachable)
                {
                    RequestJoinGroup(message, onDone);
                    return;
                }

                _applicationService.Restart();
            };

            messageBoxResult.onQuit = _applicationService.Quit;
            return true;
        };
    }      

    private void Start()
    { 
        // Listeners are added once in Start, so later Open calls do not stack them.
        InitializeMemberListView();
        joinButton.onClick.AddListener(() =>
        {
            JoinGroup();
            AudioPlayer.instance.Play("AudioClick");
        });
        requestJoinButton.onClick.AddListener(() =>
        {
            CheckIfRequestJoinGroup();
            AudioPlayer.instance.Play("AudioClick");
        });
        leaveButton.onClick.AddListener(() =>
        {
            LeaveGroup();
            AudioPlayer.instance.Play("AudioClick");
        });
        editButton.onClick.AddListener(() =>
        {
            AudioPlayer.instance.Play("AudioClick");
            EditGroup();
        });

        // Without an editor, edits and the editor's permission refusals are not handled here.
        if(groupEditorUI != null)
        {
            groupEditorUI.onEditedGroup += GroupEditorUI_OnEditedGroup;
            groupEditorUI.onPermissionNotAllowed += OnPermissionNotAllowed;
        }
    }

    private void UpdateGroupDetails()
    {
        ServiceResponse<GroupDetailsServiceOutput> serviceResponse = null;

        var serviceTask = _serviceRunner.Run(
                _groupService.GetDetails(
                    _group.id,
                    response => serviceResponse = response
                ),
                false,
                AsyncTaskPriority.High);

        serviceTask.onFinish = () =>
        {
            if (serviceResponse.isHandled)
                return true;

            if (serviceResponse.isSucceeded)
            {
                // Replaces the cached record and refreshes everything, including the member list.
                _group = serviceResponse.output;
                Refresh(true);
                return true;
            }

            if(serviceResponse.resultCode == ApiResultCode.AlreadyDone)
            {
                Close();
                onGroupIsMissing?.Invoke(_group.id);
                return true;
            }

            // On RetryOrCancel, retry fetches the details again; cancel leaves the page showing
            // the old data.
            _serviceRunner.Prompt(
                serviceResponse,
                RetryMode.RetryOrCancel
            ).onRetry += UpdateGroupDetails;
            return true;
        };
    }

    public override void OnOpen(bool initial)
    { 
        gameObject.SetActive(true); 
    } 

    public void Open(IPage parent, GroupDetailsServiceOutput group)
    {
        // The record is filled and rendered before base.Open, so the page shows content when it
        // appears. rolesChanged is reset afterward, for the new session on this page.
        _group = group;
        Refresh(true);
        base.Open(parent);
        rolesChanged = false;
    }

    protected override void CloseQuery() => base.CloseQuery();
    
    protected override void OnClose()
    {
        // The page is hidden before the base close logic runs.
        gameObject.SetActive(false); 
        base.OnClose(); 
    }
}

/// <summary>
/// The values are chosen by viewMode and decide which buttons Refresh shows and what a member tap
/// opens.
/// </summary>
public enum GroupProfileViewMode
{
    Edit,
    ViewOnly,
    ViewAndJoin
}
}
