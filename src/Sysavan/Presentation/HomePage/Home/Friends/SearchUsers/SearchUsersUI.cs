/*
 * Runs the user search tab. The submit button builds a search from the display name field and the
 * advanced search filters, sends it through the service runner, and loads the results into the
 * scroll controller. OnActivate, called by the friends page each time this tab shows, clears the
 * field, closes and resets the advanced filters, and empties the list. Tapping a result opens the
 * user dialog box, and a failed search shows a retry-or-cancel prompt whose retry repeats the same
 * search with the same arguments.
 */
using Sysavan.Core.Views.Tabs;
using UnityEngine;
using Sysavan.Services;
using TMPro;
using UnityEngine.UI;
using Zenject;
using Sysavan.Presentation.ServiceRunners;

using StringUtils = Sysavan.Core.StringUtils;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Users;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.Audios;

namespace Sysavan.Presentation.HomePage.Home.Friends.SearchUsers
{
    public class SearchUsersUI : MonoBehaviour
    {
        #region FIELDS
        public Button advancedSearchButton;
        public AdvancedSearchUI advancedSearchUI;
        public TMP_InputField displayNameInputField;
        public SearchUserScrollController scrollController;
        public Button submitButton;
        public GameObject zeroResultFoundGameObject;
        private IAccountService _accountService;
        private DiContainer _diContainer;
        private ServiceRunner _serviceRunner;
        private IUsersService _userService;

        #endregion

        #region FUNCTIONS
        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IUsersService usersService, IAccountService accountService, DiContainer diContainer)
        {
            _serviceRunner = serviceRunner;
            _userService = usersService;
            _accountService = accountService;
            _diContainer = diContainer;
        }

        public void OnActivate()
        {
            displayNameInputField.text = "";
            advancedSearchUI.Close();
            advancedSearchUI.SetDefaultValues();
            // Null clears the scroller to zero cells without showing the empty-state object.
            scrollController.Reload(null);
        }

        /// <summary>
        /// Gets the user dialog box, injects its components, and lowers its canvas sorting order by
        /// one.
        /// </summary>
        private UserDialogBox CreateUserDialogBox()
        {
            var dialogBox = Core.Dialogs.DialogBoxManager.Get<UserDialogBox>("UserDialogBox");
            _diContainer.InjectGameObject(dialogBox.gameObject);
            dialogBox.GetComponent<Canvas>().sortingOrder--;
            return dialogBox;
        }

        private void DisplayNameInputField_OnSubmit()
        {
            AudioPlayer.instance.Play("AudioClick");
            // Surrogate pairs are stripped from the display name before searching; the user id and
            // the level and score ranges come from the advanced panel, and each of them may be
            // null.
            Search(StringUtils.StripSurrogatePairs(displayNameInputField.text), advancedSearchUI.userId, advancedSearchUI.levelStart, advancedSearchUI.levelEnd, advancedSearchUI.scoreStart, advancedSearchUI.scoreEnd);
        }

        private void InitializeUserListView()
        {
            scrollController.onClick = item =>
            {
                AudioPlayer.instance.Play("AudioClick");
                // The dialog's done handlers only log; the search results are not reloaded.
                var dialogBox = CreateUserDialogBox().Open("کاربر", item.id, item.displayName, item.avatarPartIds, item.level, item.score, 15);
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

        private void PopulateUserListView(UsersSearchServiceOutput[] users)
        {
            // The empty-state object shows only after a search returns null or no users;
            // activation and Start keep it hidden.
            zeroResultFoundGameObject.SetActive(users == null || users.Length == 0);
            scrollController.Reload(users);
        }

        private void Search(string displayName, long? userId, int? fromLevel, int? toLevel, int? fromScore, int? toScore)
        {
            UsersSearchServiceInput serviceInput = new UsersSearchServiceInput
            {
                displayName = displayName,
                minLevel = fromLevel,
                minScore = fromScore,
                maxLevel = toLevel,
                maxScore = toScore,
                userId = userId
            };

            // Filled by the service callback and read by the onFinish handler below.
            ServiceResponse<UsersSearchServiceOutput[]> serviceResponse = null;
            _serviceRunner.Run(_userService.Search(serviceInput, response => serviceResponse = response), false, AsyncTaskPriority.High).onFinish += () =>
            {
                // A response marked as handled ends here, with no list change or prompt; every
                // branch returns true.
                if (serviceResponse.isHandled)
                    return true;

                if (serviceResponse.isSucceeded)
                {
                    PopulateUserListView(serviceResponse.output);
                    return true;
                }

                // On failure the prompt offers retry or cancel; retry calls Search again with the
                // captured arguments, and cancel has no handler, so the current list stays as it
                // is.
                var prompt = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel);
                prompt.onRetry = () =>
                {
                    Search(displayName, userId, fromLevel, toLevel, fromScore, toScore);
                };

                return true;
            };
        }
        #endregion
        #region MONO FUNCTIONS
        private void Start()
        {
            advancedSearchButton.onClick.AddListener(() =>
            {
                advancedSearchUI.Open();
                AudioPlayer.instance.Play("AudioClick");
            });
            submitButton.onClick.AddListener(DisplayNameInputField_OnSubmit);
            // Hidden at start so the empty-state message appears only after a search.
            zeroResultFoundGameObject.SetActive(false);
            InitializeUserListView();
        }
        #endregion

    }
}
