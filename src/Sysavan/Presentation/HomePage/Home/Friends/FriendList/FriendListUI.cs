/*
 * Shows the signed-in user's friends from the startup game data and handles taps on them. Start
 * wires the scroll controller's callbacks: a tap opens a user dialog, and a remove tap asks for
 * confirmation through a message box before calling the account service. OnActivate, called by the
 * parent friends page when this tab shows, refills the list, and a successful removal refills it
 * again from the same startup data. A failed removal shows a retry-or-quit prompt whose retry
 * either repeats the removal, when the internet was unreachable, or restarts the app.
 */
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Services.Models.Startup.GameData;
using Sysavan.Services.Models.Users;
using Sysavan.Services;
using UnityEngine;
using Zenject;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Core.Dialogs;
using Sysavan.Presentation.Audios;
using Sysavan.Core.Views.Tabs;
using Sysavan.Services.Infrastructure;
using Sysavan.Presentation.Applications;

namespace Sysavan.Presentation.HomePage.Home.Friends.FriendList
{
    public class FriendListUI : MonoBehaviour
    {
        #region FIELDS
        public FriendListScrollController scrollController;
        public GameObject zeroResultFoundGameObject;
        private IAccountService _accountService;
        private IApplicationService _applicationService;
        private DiContainer _diContainer;
        private ServiceRunner _serviceRunner;
        private IStartupService _startupService;
        #endregion

        #region FUNCTIONS
        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, DiContainer diContainer, IStartupService startupService, IAccountService accountService, IApplicationService applicationService)
        {
            _serviceRunner = serviceRunner;
            _diContainer = diContainer;
            _startupService = startupService;
            _accountService = accountService;
            _applicationService = applicationService;
        }

        public void OnActivate()
        {
            PopulateListView();
        }

        /// <summary>
        /// Gets the user dialog box, injects its components, and lowers its canvas sorting order by
        /// one.
        /// </summary>
        private UserDialogBox CreateUserDialogBox()
        {
            var dialogBox = DialogBoxManager.Get<UserDialogBox>("UserDialogBox");
            _diContainer.InjectGameObject(dialogBox.gameObject);
            dialogBox.GetComponent<Canvas>().sortingOrder--;
            return dialogBox;
        }

        private void InitializeUserList()
        {
            scrollController.onRemoveClick = item =>
            {
                PromptRemovingFriend(item.id);
            };

            scrollController.onClick = item =>
            {
                AudioPlayer.instance.Play("AudioClick");
                // The dialog's done handlers only log; the friend list is not refreshed here.
                var dialogBox = CreateUserDialogBox().Open("کاربر", item.id, item.displayName, item.avatarPartIds, item.level, item.score, 14);
                dialogBox.onAddFriendDone += () =>
                {
                    print("friend added");
                };

                dialogBox.onRequestFriendlyGameDone += () =>
                {
                    print("request sent");
                };

                dialogBox.onProfileDone += (userProfile) =>
                {
                    print("user profile retrieved");
                };
            };
        }

        private void PopulateListView()
        {
            var friends = _startupService.gameData.friends;
            // The empty-state object shows when the friend list is null or empty; SetData accepts
            // null too, which gives zero cells.
            zeroResultFoundGameObject.SetActive((friends == null) || friends.Count == 0);
            scrollController.SetData(friends);
        }

        private void PromptRemovingFriend(long friendId)
        {
            AudioPlayer.instance.Play("AudioClick");
            // The message box's onClose fires for any button, so removal runs only when Yes was
            // selected.
            DialogBoxManager.Get<MessageBox>(null).Open("هشدار", "مطمئنی؟", 6, MessageType.YesNo).onClose += (dialog) =>
            {
                var messageBox = dialog as MessageBox;
                if (messageBox.selectedButton == MessageBox.Button.Yes)
                {
                    RemoveFriend(friendId);
                }
            };
        }

        private void RemoveFriend(long id)
        {
            // Filled by the service callback and read by the onFinish handler below.
            ServiceResponse serviceResponse = null;
            _serviceRunner.Run(_accountService.RemoveFriend(id, response => serviceResponse = response), false, AsyncTaskPriority.High).onFinish = () =>
            {
                // A response marked as handled ends here, with no refresh or prompt; every branch
                // returns true.
                if (serviceResponse.isHandled)
                    return true;

                if (serviceResponse.isSucceeded)
                {
                    // Refills from _startupService.gameData.friends, so the removed friend
                    // disappears only if the removal updated that list.
                    PopulateListView();
                    return true;
                }

                var prompt = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                prompt.onRetry = () =>
                {
                    // Retry repeats the removal only when the failure was lost connectivity; any
                    // other failure restarts the application instead.
                    if (serviceResponse.isInternetNotReachable)
                        RemoveFriend(id);
                    else
                        _applicationService.Restart();
                };

                prompt.onQuit = _applicationService.Quit;
                return true;
            };
        }
        #endregion
        #region MONO FUNCTIONS
        private void Start()
        {
            InitializeUserList();
        }

        #endregion

    }
}
