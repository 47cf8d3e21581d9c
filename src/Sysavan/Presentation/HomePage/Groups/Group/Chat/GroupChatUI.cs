/*
 * Runs the group chat panel. It rebuilds the scroller from the current group's event list and
 * sends text messages, sticker messages and coin or energy donation requests through the service
 * runner. It also enables or disables the request buttons against the donation cooldown every
 * frame. Account data change events refresh the chat at once when a GroupContainerUI is the active
 * home page, and otherwise set a pending flag that OnBringToTop consumes. After a successful send,
 * a locally built event is added to the shared currentGroup.events list only if no event with the
 * returned id is already there, and then the scroller reloads. Start subscribes to the injected
 * account service, so injection must happen before it.
 */
using System;
using Sysavan.Core.Dialogs;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.HomePage.Groups.Group.Chat.Scroller;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Groups;
using Sysavan.Services.Models.Groups.Events;
using Sysavan.Services.Models.Messaging;
using Sysavan.Services.Models.Startup.GameData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

using TouchScreenKeyboard = UnityEngine.TouchScreenKeyboard;

namespace Sysavan.Presentation.HomePage.Groups.Group.Chat
{
    public class GroupChatUI : MonoBehaviour
    {
        public Button messageButton;
        public Button requestCoinButton;
        public Button requestEnergyButton;
        public Transform requestTimerContainer;
        public TextMeshProUGUI requestTimerText;
        public Button scrollDownButton;
        public GroupChatScrollController scroller;
        public Button stickerButton;
        private IAccountService _accountService;
        private IApplicationService _applicationService;
        /// <summary>
        /// Backing cache for the canvas property below.
        /// </summary>
        private Canvas _canvas;

        private DiContainer _diContainer;
        private IGroupService _groupService;
        private IMessagingService _messagingService;
        /// <summary>
        /// Set when account data changes while the chat cannot be reloaded. OnBringToTop then
        /// reloads once and clears it.
        /// </summary>
        private bool _pendingRefreshChatListView;
        private ServiceRunner _serviceRunner;

        private IStartupService _startupService;

        /// <summary>
        /// Native keyboard handle. OnGUI opens it on first use and sets it back to null after each
        /// finished, cancelled or unfocused session.
        /// </summary>
        private TouchScreenKeyboard _touchScreenKeyboard;

        /// <summary>
        /// Set by the message button. OnGUI polls the keyboard only while this is true.
        /// </summary>
        private bool _touchScreenKeyboardActive;

        /// <summary>
        /// Assigned by GroupUI.Start. Used to re-fetch group details when the scroller reports a
        /// permission problem.
        /// </summary>
        public GroupUI groupUI
        {
            get;
            set;
        }

        /// <summary>
        /// Fetches the Canvas on first access and caches it. Unity's bool conversion treats a
        /// destroyed component as false, so in that case it is fetched again.
        /// </summary>
        private Canvas canvas
        {
            get
            {
                if (_canvas)
                    return _canvas;
                return _canvas = GetComponent<Canvas>();
            }
        }

        /// <summary>
        /// Disables only the canvas, not the GameObject, so Update and the account event handlers
        /// keep running while the chat is hidden.
        /// </summary>
        public void Hide()
        {
            canvas.enabled = false;
        }

        [Inject]
        public void InjectServices(ServiceRunner serviceRunner,
            IGroupService groupService,
            IAccountService accountService,
            IStartupService startupService,
            IMessagingService messagingService,
            DiContainer diContainer,
            IApplicationService applicationService
        )
        {
            _serviceRunner = serviceRunner;
            _groupService = groupService;
            _accountService = accountService;
            _startupService = startupService;
            _messagingService = messagingService;
            _diContainer = diContainer;
            _applicationService = applicationService;
        }

        /// <summary>
        /// GroupUI calls this each time the chat tab's page is shown. It reloads from
        /// currentGroup.events, which must be non-null here, and drops any keyboard request that
        /// had not been handled yet.
        /// </summary>
        public void OnActivate()
        {
            PopulateChatListView();
            _touchScreenKeyboardActive = false;
            Show();
        }

        /// <summary>
        /// Applies a refresh that was deferred while the chat was not active. The flag is cleared
        /// either way.
        /// </summary>
        public void OnBringToTop()
        {
            if (_pendingRefreshChatListView)
                PopulateChatListView();
            _pendingRefreshChatListView = false;
        }

        /// <summary>
        /// With no current group, the scroller is reloaded with null.
        /// </summary>
        public void RefreshChatListView()
        {
            if (_groupService.currentGroup == null)
            {
                scroller.Reload(null);
            }
            else
            {
                scroller.Reload(_groupService.currentGroup.events);
            }
        }

        /// <summary>
        /// Reloads the whole event list with the scroller's second flag set, the same way the
        /// dismiss handler in Start does. Returns without reloading when no group is current.
        /// </summary>
        public void RefreshGroupEvent(long groupEventId)
        {
            if (_groupService.currentGroup == null)
                return;
            scroller.Reload(_groupService.currentGroup.events,
                true);
        }

        /// <summary>
        /// Unlike RefreshChatListView, this expects a current group to be set.
        /// </summary>
        public void RepopulateChatListView()
        {
            scroller.Reload(_groupService.currentGroup.events);
        }

        public void Show()
        {
            canvas.enabled = true;
        }


        private void AccountData_AvatarPartIdsChanged(string oldValue, string newValue)
        {
            RefreshChatListViewIfIsActive();
        }

        /// <summary>
        /// Runs when the whole account data object is replaced. It reattaches the per-field
        /// handlers to the new object, removing each one first so a handler is never attached
        /// twice, and then refreshes the chat.
        /// </summary>
        private void AccountData_Changed(AccountDetailsServiceModel oldValue, AccountDetailsServiceModel newValue)
        {
            _accountService.data.lastRequestDonationDateChanged -=
                AccountData_LastRequestDonationDateChanged;
            _accountService.data.lastRequestDonationDateChanged +=
                AccountData_LastRequestDonationDateChanged;

            _accountService.data.displayNameChanged -= AccountData_DisplayNameChanged;
            _accountService.data.displayNameChanged += AccountData_DisplayNameChanged;

            _accountService.data.avatarPartIdsChanged -= AccountData_AvatarPartIdsChanged;
            _accountService.data.avatarPartIdsChanged += AccountData_AvatarPartIdsChanged;

            _accountService.data.levelChanged -= AccountData_LevelChanged;
            _accountService.data.levelChanged += AccountData_LevelChanged;

            RefreshChatListViewIfIsActive();
        }

        private void AccountData_DisplayNameChanged(string oldValue, string newValue)
        {
            RefreshChatListViewIfIsActive();
        }

        /// <summary>
        /// The cooldown display depends on this date, so it is recomputed right away rather than
        /// waiting for the next Update.
        /// </summary>
        private void AccountData_LastRequestDonationDateChanged(DateTime? oldValue, DateTime? newValue)
        {
            UpdateRequestDonationTimer();
        }

        private void AccountData_LevelChanged(int oldValue, int newValue)
        {
            RefreshChatListViewIfIsActive();
        }

        /// <summary>
        /// Undoes every subscription made in Start and AccountData_Changed, using the data object
        /// that is current at destroy time.
        /// </summary>
        private void OnDestroy()
        {
            _accountService.data.lastRequestDonationDateChanged -=
                AccountData_LastRequestDonationDateChanged;
            _accountService.data.displayNameChanged -= AccountData_DisplayNameChanged;
            _accountService.data.avatarPartIdsChanged -= AccountData_AvatarPartIdsChanged;
            _accountService.data.levelChanged -= AccountData_LevelChanged;
            _accountService.dataChanged -= AccountData_Changed;
        }

        /// <summary>
        /// Polls the native keyboard on each GUI event while a message is being typed. The first
        /// pass opens it with empty text, the default layout, autocorrection and multiline on,
        /// secure and alert off, an empty placeholder and a 512 character limit.
        /// </summary>
        private void OnGUI()
        {
            if (_touchScreenKeyboardActive == false)
                return;

            if (_touchScreenKeyboard == null)
                _touchScreenKeyboard =
                    TouchScreenKeyboard.Open("", TouchScreenKeyboardType.Default, true, true, false, false, "", 512);

            switch (_touchScreenKeyboard.status)
            {
                // Done sends the typed text as a text message, and then falls through to the reset
                // below.
                case TouchScreenKeyboard.Status.Done:
                    SendMessage(_messagingService
                        .CreateTextModel(_touchScreenKeyboard.text));
                    break;
                // Cancel and lost focus send nothing but still reset, so the next button press
                // opens a new keyboard.
                case TouchScreenKeyboard.Status.Canceled:
                case TouchScreenKeyboard.Status.LostFocus:
                    break;
                // Any other status means the keyboard is still in use. Returning skips the reset
                // and the next GUI event polls again.
                default:
                    return;
            }

            _touchScreenKeyboard = null;
            _touchScreenKeyboardActive = false;
        }

        private void OpenMessageKeyboard()
        {
            _touchScreenKeyboardActive = true;
        }

        /// <summary>
        /// Takes the sticker dialog by name and injects dependencies into its GameObject before
        /// opening it. When it closes, a sticker message is sent only if a sticker was chosen.
        /// </summary>
        private void OpenStickerDialog()
        {
            var stickerDialogBox = DialogBoxManager.Get<StickerDialogBox>(nameof(StickerDialogBox));
            _diContainer.InjectGameObject(stickerDialogBox.gameObject);
            stickerDialogBox.Open().onClose += dialogBox =>
            {
                if (stickerDialogBox.selectedSticker is null)
                    return;
                SendMessage(_messagingService.CreateStickerModel(stickerDialogBox.selectedSticker.id));
            };
        }

        /// <summary>
        /// Expects a current group to be set.
        /// </summary>
        private void PopulateChatListView()
        {
            scroller.Reload(_groupService.currentGroup.events);
        }

        /// <summary>
        /// Reloads now only when the home page's active page is exactly a GroupContainerUI and a
        /// group is current. In every other case, including a null group, the refresh is deferred.
        /// </summary>
        private void RefreshChatListViewIfIsActive()
        {
            if (HomePageUI.current.pageNavigation.activePage.GetType() == typeof(GroupContainerUI)
                && _groupService.currentGroup != null)
                PopulateChatListView();
            else
                _pendingRefreshChatListView = true;
        }

        /// <summary>
        /// Sends a coin or energy donation request. The callback stores the response so onFinish
        /// can check it, and onFinish returns true on every path. A response already marked handled
        /// stops there. A success adds a local RequestDonation event for this user, and any other
        /// result shows a retry-or-quit prompt.
        /// </summary>
        private void RequestDonation(GroupDonationType donationType)
        {
            // Filled in by the service callback. onFinish reads it assuming the callback has
            // already run.
            ServiceResponse<RequestDonationServiceOutput> serviceResponse = null;
            _serviceRunner.Run(_groupService.RequestDonation(donationType,
                response =>
                {
                    serviceResponse = response;
                })).onFinish = () =>
                {
                    if (serviceResponse.isHandled)
                        return true;
                    {
                        if (serviceResponse.isSucceeded)
                        {
                            // The returned id may already be in the group's event list. Checking
                            // first keeps the request from being listed twice.
                            if (_groupService.currentGroup.events.Exists(c => c.id == serviceResponse.output.id) ==
                                false)
                            {
                                // The local event uses the current server time and the
                                // server-assigned id, and leaves donationCapacity at its default.
                                _groupService.currentGroup.events.Add(new GroupEventServiceOutput
                                {
                                    data = new RequestDonationGroupEvent
                                    {
                                        donationCapacity = default,
                                        donationType = donationType,
                                        user = new RequestDonationGroupUser
                                        {
                                            displayName = _accountService.data.displayName,
                                            role = _groupService.currentGroupUserRole.Value,
                                            id = _accountService.userId
                                        }
                                    },
                                    type = GroupEventType.RequestDonation,
                                    createdDate = ServerTime.now,
                                    id = serviceResponse.output.id
                                });

                                scroller.Reload(_groupService.currentGroup.events);
                            }

                            return true;
                        }
                    }
                    {
                        // Reached only when the response is neither handled nor successful.
                        var messageBoxResult = _serviceRunner.Prompt(serviceResponse,
                            RetryMode.RetryOrQuit);
                        messageBoxResult.onRetry = () =>
                        {
                            // When the internet is unreachable, retry repeats the same donation
                            // request. For any other failure, retry restarts the application.
                            if (serviceResponse.isInternetNotReachable)
                                RequestDonation(donationType);
                            else
                                _applicationService.Restart();
                        };
                        messageBoxResult.onQuit = _applicationService.Quit;
                        return true;
                    }
                };
        }

        /// <summary>
        /// Follows the same flow as RequestDonation, with a message event in place of a donation
        /// event. On a retry after a connectivity failure, it resends the same MessageModel.
        /// </summary>
        private void SendMessage(MessageModel message)
        {
            ServiceResponse<SendMessageServiceOutput> serviceResponse = null;
            _serviceRunner.Run(_groupService.SendMessage(
                message,
                response =>
                {
                    serviceResponse = response;
                })).onFinish = () =>
                {
                    if (serviceResponse.isHandled)
                        return true;
                    {
                        if (serviceResponse.isSucceeded)
                        {
                            if (_groupService.currentGroup.events.Exists(c => c.id == serviceResponse.output.id) ==
                                false)
                            {
                                // Copies the sender's display name, role, id, avatar part ids and
                                // level from the account data at the moment the send succeeds.
                                _groupService.currentGroup.events.Add(new GroupEventServiceOutput
                                {
                                    data = new MessageGroupEvent
                                    {
                                        message = message,
                                        user = new MessageGroupUser
                                        {
                                            displayName = _accountService.data.displayName,
                                            role = _groupService.currentGroupUserRole.Value,
                                            id = _accountService.userId,
                                            avatarPartIds = _accountService.data.avatarPartIds,
                                            level = _accountService.data.level
                                        }
                                    },
                                    type = GroupEventType.Message,
                                    createdDate = ServerTime.now,
                                    id = serviceResponse.output.id
                                });

                                scroller.Reload(_groupService.currentGroup.events);
                            }

                            return true;
                        }
                    }
                    {
                        var messageBoxResult = _serviceRunner.Prompt(serviceResponse,
                            RetryMode.RetryOrQuit);
                        messageBoxResult.onRetry = () =>
                        {
                            if (serviceResponse.isInternetNotReachable)
                                SendMessage(message);
                            else
                                _applicationService.Restart();
                        };
                        messageBoxResult.onQuit = _applicationService.Quit;
                        return true;
                    }
                };
        }

        /// <summary>
        /// Wires the buttons to their actions and a click sound, subscribes to account data events
        /// (undone in OnDestroy) and hooks the scroller's callbacks.
        /// </summary>
        private void Start()
        {
            requestCoinButton.onClick.AddListener(() =>
            {
                RequestDonation(GroupDonationType.Coin);
                AudioPlayer.instance.Play("AudioClick");
            });
            requestEnergyButton.onClick.AddListener(() =>
            {
                RequestDonation(GroupDonationType.Energy);
                AudioPlayer.instance.Play("AudioClick");
            });
            messageButton.onClick.AddListener(() =>
            {
                OpenMessageKeyboard();
                AudioPlayer.instance.Play("AudioClick");
            });
            stickerButton.onClick.AddListener(() =>
            {
                OpenStickerDialog();
                AudioPlayer.instance.Play("AudioClick");
            });
            scrollDownButton.onClick.AddListener(() =>
            {
                // Setting the position to the full scroll size jumps to the end of the list.
                scroller.scrollPosition = scroller.scrollSize;
                AudioPlayer.instance.Play("AudioClick");
            });

            _accountService.data.lastRequestDonationDateChanged += AccountData_LastRequestDonationDateChanged;
            _accountService.data.displayNameChanged += AccountData_DisplayNameChanged;
            _accountService.data.avatarPartIdsChanged += AccountData_AvatarPartIdsChanged;
            _accountService.data.levelChanged += AccountData_LevelChanged;
            _accountService.dataChanged += AccountData_Changed;
            // When the scroller dismisses an item, the whole list is reloaded with the second flag
            // set. The event id it passes in is not used.
            scroller.onDismiss = triggerGroupEventId =>
            {
                scroller.Reload(_groupService.currentGroup.events, true);
            };
            
            // Asks the parent group page to re-fetch group details from the server.
            scroller.onPermissionNotAllowed = triggerGroupEventId =>
            {
                groupUI.UpdateGroupDetails();
            };
        }

        /// <summary>
        /// Each frame, the scroll-down button is shown only while the last item is out of view, and
        /// the cooldown is re-evaluated.
        /// </summary>
        private void Update()
        {
            scrollDownButton.gameObject.SetActive(!scroller.IsReachedLastView());
            UpdateRequestDonationTimer();
        }

        /// <summary>
        /// With no previous request, both buttons are enabled and the timer is hidden. Otherwise
        /// the remaining time is the cooldown in minutes minus the minutes elapsed since the last
        /// request. For example, a 60 minute cooldown with 45.5 minutes elapsed leaves 14.5, so the
        /// buttons stay disabled and the timer shows 14 minutes 30 seconds. Once remaining drops
        /// below zero, the buttons enable and the timer hides.
        /// </summary>
        private void UpdateRequestDonationTimer()
        {
            if (_accountService.data == null)
                return;
            if (_accountService.data.lastRequestDonationDate is null)
            {
                requestCoinButton.interactable = true;
                requestEnergyButton.interactable = true;
                requestTimerContainer.gameObject.SetActive(false);
            }
            else
            {
                double elapsed = (ServerTime.now - _accountService.data.lastRequestDonationDate.Value).TotalMinutes;
                double remaining = _startupService.gameData.settings.requestDonationCooldownMinutes - elapsed;
                requestCoinButton.interactable = remaining < 0;
                requestEnergyButton.interactable = remaining < 0;
                requestTimerContainer.gameObject.SetActive(remaining > 0);
                if (remaining < 0)
                    return;
                // Uses the TimeSpan components, so 90.25 minutes becomes 1 hour, 30 minutes and 15
                // seconds. Seconds are always shown. The minute and hour parts are added in front
                // only when they are non-zero.
                TimeSpan remainingTime = TimeSpan.FromMinutes(remaining);
                string timeString = $"{remainingTime.Seconds} ثانیه";
                if (remainingTime.Minutes > 0)
                    timeString = $" {remainingTime.Minutes} دقیقه و " + timeString;
                if (remainingTime.Hours > 0)
                    timeString = $" {remainingTime.Hours} ساعت و" + timeString;
                requestTimerText.text = timeString;
            }
        }
    }
}
