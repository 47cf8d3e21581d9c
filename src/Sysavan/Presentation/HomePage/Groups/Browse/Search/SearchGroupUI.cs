/*
 * Lets the player browse groups and open a group's profile. OnActivate clears the title field and
 * loads random groups, and the search button loads groups matching the typed title. Both go
 * through GetGroups, which fills the scroll list and toggles the empty-result marker. Clicking a
 * list item fetches the group's details and opens GroupProfileUI. The profile's join, other-group,
 * missing-group and close events are forwarded or applied to the list, with _profileOpened pairing
 * each reported open with one reported close.
 */
using System;
using Sysavan.Core;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.HomePage.Groups.Browse.Search.Profile;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Groups;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using StringUtils = Sysavan.Core.StringUtils;

namespace Sysavan.Presentation.HomePage.Groups.Browse.Search
{
    public class SearchGroupUI : MonoBehaviour
    {
        public GroupProfileUI groupProfileUI;
        public SearchGroupScrollController scrollController;
        public Button searchButton;
        public TMP_InputField titleInputField;
        public GameObject zeroResultFoundGameObject;

        IGroupService _groupService;
        Page _parentPage;
        /// <summary>
        /// Set when this component opens a profile, so the profile's onClose raises
        /// onGroupProfile(false) only after a matching onGroupProfile(true).
        /// </summary>
        bool _profileOpened;
        ServiceRunner _serviceRunner;

        public event Action<bool> onGroupProfile;
        public event Action onJoinedGroup;
        public event Action onYouAreInAnotherGroup;

        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IGroupService groupService)
        {
            _serviceRunner = serviceRunner;
            _groupService = groupService;
        }

        public void OnActivate()
        {
            titleInputField.text = "";
            GetGroups(_groupService.GetRandomGroups);
        }

        public void SetParentPage(Page parentPage)
        {
            _parentPage = parentPage;
        }

        /// <summary>
        /// Takes a factory rather than a running job, so a retry can build a fresh request by
        /// calling GetGroups with the same factory. The callback stores the response, and onFinish
        /// reads it and returns true on every path.
        /// </summary>
        void GetGroups(Func<Action<ServiceResponse<GroupServiceOutput[]>>, System.Collections.IEnumerator> job)
        {
            ServiceResponse<GroupServiceOutput[]> serviceResponse = null;
            _serviceRunner.Run(job(response => serviceResponse = response), false, AsyncTaskPriority.High).onFinish = () =>
            {
                if (serviceResponse.isHandled) return true;

                if (serviceResponse.isSucceeded)
                {
                    // The marker shows only for a successful empty result, such as zero groups; a
                    // failure leaves the list and the marker as they were.
                    zeroResultFoundGameObject.SetActive(serviceResponse.output.Length == 0);
                    scrollController.Reload(serviceResponse.output);
                    return true;
                }

                // Retry reruns the same factory, so retrying a search repeats the same title.
                _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel).onRetry = () => GetGroups(job);
                return true;
            };
        }

        void OpenGroupProfile(GroupServiceOutput group)
        {
            AudioPlayer.instance.Play("AudioClick");
            ServiceResponse<GroupDetailsServiceOutput> serviceResponse = null;
            // Details are fetched on each click; on failure, a retry repeats the request for the
            // same group.
            _serviceRunner.Run(_groupService.GetDetails(group.id, response => serviceResponse = response), false,
                AsyncTaskPriority.High).onFinish = () =>
            {
                if (serviceResponse.isHandled) return true;

                if (serviceResponse.isSucceeded)
                {
                    _profileOpened = true;
                    groupProfileUI.Open(_parentPage, serviceResponse.output);
                    onGroupProfile?.Invoke(true);
                    return true;
                }

                _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel).onRetry = () => OpenGroupProfile(group);
                return true;
            };
        }

        void Start()
        {
            scrollController.onClick = OpenGroupProfile;
            searchButton.onClick.AddListener(() =>
            {
                AudioPlayer.instance.Play("AudioClick");
                // The input is built once per click and captured, so a retry reuses this title
                // even if the field has changed since. The text passes through
                // StringUtils.StripSurrogatePairs first.
                var input = new SearchGroupServiceInput { title = StringUtils.StripSurrogatePairs(titleInputField.text) };
                GetGroups(callback => _groupService.Search(input, callback));
            });
            groupProfileUI.onJoinedGroup += () => onJoinedGroup?.Invoke();
            groupProfileUI.onYouAreInAnotherGroup += () => onYouAreInAnotherGroup?.Invoke();
            groupProfileUI.onGroupIsMissing += groupId =>
            {
                // Skipped while the scroll list has no data yet.
                if (scrollController.data != null) scrollController.RemoveItem(groupId);
            };
            groupProfileUI.onClose += () =>
            {
                // Ignores the closing of a profile that this component did not open.
                if (!_profileOpened) return;

                _profileOpened = false;
                onGroupProfile?.Invoke(false);
            };
        }
    }
}
