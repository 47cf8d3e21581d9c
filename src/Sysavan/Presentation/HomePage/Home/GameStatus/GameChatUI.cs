/*
 * Runs the in-game chat between the current user and the competitor: it sends text and sticker
 * messages through the game service and shows them in a list view capped at 100 items. The host
 * calls Open(parent, chatData) to store the shared chat state. The initial OnOpen then fills the
 * competitor header and calls UpdateUI, which builds the list the first time and loads the
 * messages, dropping any older than a locally stored clear date. Listeners added in Awake lead to
 * the text keyboard (polled in OnGUI), the sticker dialog, or a popup menu that blocks, reports or
 * clears. Every server call ends in the same kind of finish handler: a handled response stops
 * there, success updates local state, and any other failure shows a retry-or-quit prompt whose
 * retry repeats the call only when the internet was unreachable and restarts the app otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Json;
using Sysavan.Core.Views;
using Sysavan.Domain;
using Sysavan.Domain.Enums;
using Sysavan.Domain.Games;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.Avatars;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.HomePage.Home.GameStatus.ChatViews;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Games;
using Sysavan.Services.Models.Messaging;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using ChatMessageModel = Sysavan.Services.Models.Games.GameChatServiceOutput.ChatMessageModel;
using MessageType = Sysavan.Core.Dialogs.MessageType;

namespace Sysavan.Presentation.HomePage.Home.GameStatus
{
    public class GameChatUI : Page
    {
        /// <summary>
        /// Both the user and the competitor need this level before the text keyboard opens; the
        /// sticker path does not check it.
        /// </summary>
        private const int MinimumLevel = 5;
        [Header("ListView")]
        public GameStickerMessageView competitorStickerItemViewPrefab;
        public GameTextMessageView competitorTextItemViewPrefab;
        public GameStickerMessageView currentUserStickerItemViewPrefab;
        public GameTextMessageView currentUserTextItemViewPrefab;
        public Transform listViewContainer;
        /// <summary>
        /// Stays null until the first PopulateChatListView call builds it, so OnNewMessage and
        /// SendMessage's success path rely on UpdateUI having run.
        /// </summary>
        private ListView<ChatMessageModel, GameEventItemView> _listView;
        private IAccountService _accountService;
        private IApplicationService _applicationService;
        public UserInfoView competitorUserInfo;
        /// <summary>
        /// Chat state shared with the host; blockedChat and reportedChat change here only after
        /// successful server calls, and its messages list is handed to the list view as its items.
        /// </summary>
        private GameChatServiceOutput _chatData;
        private DiContainer _diContainer;
        private IGameHelperService _gameHelperService;
        private IGameService _gameService;
        private IJsonService _jsonService;
        private IMessagingService _messagingService;
        public Button messageButton;
        public PopupMenu popupMenu;
        public Button popupMenuButton;
        public ScrollRect scrollRect;
        private ServiceRunner _serviceRunner;
        public Button stickerButton;
        private TouchScreenKeyboard _touchScreenKeyboard;
        /// <summary>
        /// Set by OpenMessageKeyboard as a request; OnGUI creates the keyboard on demand and clears
        /// this flag once the keyboard finishes.
        /// </summary>
        private bool _touchScreenKeyboardActive;
        private UnspecifiedCompetitor _unspecifiedCompetitor;
        /// <summary>
        /// Casts the parent page, so any parent other than a GameStatusUI gives a null reference as
        /// soon as the game is read.
        /// </summary>
        private Game game => (parent as GameStatusUI).game;

        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, DiContainer diContainer,
            UnspecifiedCompetitor unspecifiedCompetitor, IAccountService accountService, IGameService gameService
            , IGameHelperService gameHelperService, IMessagingService messagingService, IJsonService jsonService,
            IApplicationService applicationService)
        {
            _serviceRunner = serviceRunner;
            _diContainer = diContainer;
            _unspecifiedCompetitor = unspecifiedCompetitor;
            _accountService = accountService;
            _gameService = gameService;
            _gameHelperService = gameHelperService;
            _messagingService = messagingService;
            _jsonService = jsonService;
            _applicationService = applicationService;
        }

        /// <summary>
        /// Adds an incoming message as sent by the competitor, stamped with the current server time
        /// rather than a time supplied with the message.
        /// </summary>
        public void OnNewMessage(string message)
        {
            _listView.AddItem(new ChatMessageModel
            {
                createdDate = ServerTime.now,
                message = message,
                userId = game.GetCompetitor(_accountService.userId).id
            });

            // Waits for the frame to end so layout can size the new item before the view jumps to
            // the bottom; setting the position at once could leave the newest message partly out
            // of view.
            StartCoroutine(ScrollDownOnEndOfFrame());
        }

        public void UpdateUI()
        {
            PopulateChatListView(_chatData.messages);
        }

        private void Awake()
        {
            // The popup menu reports its choice only through selectedIndex when it closes, so this
            // handler is what runs the chosen action.
            popupMenu.onClose += dialogBox => { PopupMenu_OnMenuItemSelected(popupMenu.selectedIndex); };

            popupMenuButton.onClick.AddListener(() =>
            {
                AudioPlayer.instance.Play("AudioClick");
                onPopupMenuClicked();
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
        }

        /// <summary>
        /// Asks the server for the opposite of the current blockedChat and flips the local flag
        /// only on success, so after a failure the flag still matches the server.
        /// </summary>
        private void ChangeBlockState()
        {
            // Filled by the service callback and read in onFinish, which assumes the callback has
            // already run.
            ServiceResponse serviceResponse = null;

            _serviceRunner
                .Run(_gameService.BlockGameChat(!_chatData.blockedChat, game.id,
                    response => { serviceResponse = response; })
                    , false, AsyncTaskPriority.High)
                .onFinish = () =>
            {
                if (serviceResponse.isHandled) return true;

                if (serviceResponse.isSucceeded)
                {
                    _chatData.blockedChat = !_chatData.blockedChat;
                    return true;
                }

                var messageBoxResult =
                    _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);

                messageBoxResult.onRetry = () =>
                {
                    // A retry calls the method again, which reads blockedChat afresh; the flag is
                    // unchanged after a failure, so the same request is sent.
                    if (serviceResponse.isInternetNotReachable)
                        ChangeBlockState();
                    else
                        _applicationService.Restart();
                };
                messageBoxResult.onQuit = _applicationService.Quit;

                return true;
            };
        }

        /// <summary>
        /// Saves the clear time so later PopulateChatListView calls filter out older messages, then
        /// removes them from the current list as well.
        /// </summary>
        private void ClearChat()
        {
            var clearDate = ServerTime.now;
            _gameHelperService.SetChatClearDate(game.id, clearDate);

            _listView.Clear();
            // The comparison is strict, so only messages stamped strictly earlier than clearDate
            // are removed; for example, with clearDate equal to T, a message at T minus one second
            // goes and one at T stays.
            _listView.items.RemoveAll(c => c.createdDate < clearDate);
            _listView.Refresh();
        }

        private void EnableChat()
        {
            ServiceResponse serviceResponse = null;
            _serviceRunner
                .Run(_accountService.EnableChat(true, response => { serviceResponse = response; })
                    , false, AsyncTaskPriority.High).onFinish = () =>
            {
                if (serviceResponse.isHandled) return true;

                if (serviceResponse.isSucceeded) return true;

                var messageBoxResult =
                    _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);

                messageBoxResult.onRetry = () =>
                {
                    if (serviceResponse.isInternetNotReachable)
                    {
                        EnableChat();
                        return;
                    }
                    _applicationService.Restart();
                };

                messageBoxResult.onQuit = () => { _applicationService.Quit(); };

                return true;
            };
        }

        private void InitializeList()
        {
            // The create-or-update callback gets an existing view or null and creates a view only
            // when it gets null; the prefab depends on the decoded message type and on whether the
            // current user sent the message.
            _listView = new ListView<ChatMessageModel, GameEventItemView>((item, view) =>
            {
                GameEventItemView prefab = null;

                // Decoding turns the stored string into a typed message whose type chooses the
                // text or the sticker branch.
                var message = _messagingService.Decode(item.message);

                var isSenderCurrentUser = item.userId == _accountService.userId;

                // A message type other than Text or Sticker matches no case and returns the view
                // unchanged, which can be null.
                switch (message.type)
                {
                    case Sysavan.Services.Models.Messaging.MessageType.Text:
                        prefab = isSenderCurrentUser
                            ? currentUserTextItemViewPrefab
                            : competitorTextItemViewPrefab;

                        // Creating the prefab through the DiContainer lets its components receive
                        // injected services.
                        view = view ?? _diContainer.InstantiatePrefab(prefab, listViewContainer)
                                   .GetComponent<GameTextMessageView>();

                        (view as GameTextMessageView).Set(item.userId, _messagingService.GetTextFromMessage(message),
                            item.createdDate);
                        break;
                    case Sysavan.Services.Models.Messaging.MessageType.Sticker:
                        prefab = isSenderCurrentUser
                            ? currentUserStickerItemViewPrefab
                            : competitorStickerItemViewPrefab;

                        view = view ?? _diContainer.InstantiatePrefab(prefab, listViewContainer)
                                   .GetComponent<GameStickerMessageView>();

                        // The encoded message holds only a sticker id, which is resolved to the
                        // sticker whose sprite is shown.
                        var sticker =
                            _messagingService.GetSticker(
                                _messagingService.GetStickerIdFromMessage(message));

                        (view as GameStickerMessageView).Set(item.userId,
                            sticker.sprite, item.createdDate);

                        break;
                }

                // The second callback destroys a removed item's view; the third does nothing.
                return view;
            }, (item, view) => { Destroy(view.gameObject); }, item => { });

            // Caps the chat: when an AddItem call raises the count to 101, the oldest item at
            // index 0 is removed. Messages loaded through PopulateChatListView are assigned
            // directly and do not pass through this check.
            _listView.onAdd += item =>
            {
                if (_listView.items.Count > 100)
                    _listView.RemoveItemAt(0);
            };
        }

        /// <summary>
        /// OnGUI can run several times a frame, so the keyboard is opened once and its status is
        /// polled until it finishes.
        /// </summary>
        private void OnGUI()
        {
            if (!_touchScreenKeyboardActive) return;

            // Opens a default keyboard with autocorrection and multiline on, secure and alert off,
            // an empty placeholder and a 512-character limit.
            if (_touchScreenKeyboard == null)
                _touchScreenKeyboard = TouchScreenKeyboard.Open("",
                    TouchScreenKeyboardType.Default,
                    true, true, false, false, "", 512);

            // Done sends the typed text, Canceled and LostFocus discard it, and any other status
            // returns early so polling continues.
            switch (_touchScreenKeyboard.status)
            {
                case TouchScreenKeyboard.Status.Done:
                    SendMessage(_messagingService.EncodeText(_touchScreenKeyboard.text));
                    break;
                case TouchScreenKeyboard.Status.Canceled:
                case TouchScreenKeyboard.Status.LostFocus:
                    break;
                default:
                    return;
            }

            // Resetting both fields lets the next button press open a fresh keyboard.
            _touchScreenKeyboard = null;
            _touchScreenKeyboardActive = false;
        }

        private void onPopupMenuClicked()
        {
            popupMenu.Open();
            // The first item's label is set after Open to match the current blockedChat, so it
            // reads as unblock while blocked and as block otherwise.
            popupMenu.menuItems[0].GetComponentInChildren<TextMeshProUGUI>().text =
                _chatData.blockedChat ? "آزاد کردن" : "مسدود کردن";
        }

        /// <summary>
        /// The keyboard checks levels only; chatEnabled is checked later in SendMessage.
        /// </summary>
        private void OpenMessageKeyboard()
        {
            if (_accountService.data.level < MinimumLevel)
            {
                var message = $"برای گفتگو باید سطحت {MinimumLevel} باشه";

                DialogBoxManager.Get<MessageBox>()
                    .Open("پیغام", message, MessageBoxButtons.OK, MessageType.Information);

                return;
            }

            // With no competitor, userLevel is null and the lifted comparison below is false, so
            // chat is allowed; a competitor at level 3 is refused.
            var userLevel = game.GetCompetitor(_accountService.userId)?.level;

            if (userLevel < MinimumLevel)
            {
                var message = $"برای گفتگو باید سطح حریفت {MinimumLevel} باشه";

                DialogBoxManager.Get<MessageBox>()
                    .Open("پیغام", message, MessageBoxButtons.OK, MessageType.Information);

                return;
            }

            _touchScreenKeyboardActive = true;
        }

        /// <summary>
        /// Stickers skip the level checks but need chatEnabled before the dialog opens.
        /// </summary>
        private void OpenStickerDialog()
        {
            if (!_accountService.data.chatEnabled)
            {
                PromptUserToEnableChat();
                return;
            }

            var stickerDialogBox =
                DialogBoxManager.Get<StickerDialogBox>(nameof(StickerDialogBox));
            // The pooled dialog's game object is injected on each open before use.
            _diContainer.InjectGameObject(stickerDialogBox.gameObject);
            stickerDialogBox.Open().onClose += dialogBox =>
            {
                // Closing the dialog without choosing a sticker leaves selectedSticker null, and
                // nothing is sent.
                if (stickerDialogBox.selectedSticker == null) return;

                SendMessage(_messagingService.EncodeSticker(stickerDialogBox.selectedSticker.id));
            };
        }

        /// <summary>
        /// RemoveAll changes the passed list itself, which is _chatData.messages when called from
        /// UpdateUI, so cleared messages are gone from the shared data as well.
        /// </summary>
        private void PopulateChatListView(List<ChatMessageModel> messages)
        {
            listViewContainer.gameObject.SetActive(true);

            if (_listView == null)
                InitializeList();

            var clearDate = _gameHelperService.GetChatClearDate(game.id);
            if (clearDate != null)
                messages.RemoveAll(c => c.createdDate < clearDate.Value);

            _listView.Clear();
            _listView.items = messages;
            _listView.Refresh();
            // A vertical normalized position of 0 is the bottom of the ScrollRect, where the
            // newest messages are.
            scrollRect.verticalNormalizedPosition = 0f;
        }

        private void PopupMenu_OnMenuItemSelected(int index)
        {
            // Index 0 blocks or unblocks, 1 reports and 2 clears; any other index does nothing.
            switch (index)
            {
                case 0:
                    ChangeBlockState();
                    break;
                case 1:
                    // A user reported once only gets an error message, and no second report is
                    // sent.
                    if (_chatData.reportedChat)
                    {
                        DialogBoxManager.Get<MessageBox>()
                            .Open("هشدار", "قبلا این کاربر رو گزارش کردی!", MessageBoxButtons.OK, MessageType.Error);
                        break;
                    }

                    var reportDialog = DialogBoxManager.Get<MessageBox>()
                        .Open("هشدار", "میخوای این کاربر رو گزارش کنی؟",
                            MessageBoxButtons.CancelAndOk, MessageType.Error) as MessageBox;

                    reportDialog.onClose += dialogBox =>
                    {
                        // Only the Ok button goes on to the report; Cancel or any other close does
                        // nothing.
                        if ((dialogBox as MessageBox).selectedButton != MessageBoxButtons.Ok) return;

                        ReportUser();
                    };
                    break;
                case 2:
                    ClearChat();
                    break;
            }
        }

        private void PromptUserToEnableChat()
        {
            var messageBox = DialogBoxManager.Get<MessageBox>().Open("هشدار",
                "گفتگو برای تو غیر فعاله.\nمی\u200Cخوای فعال بشه؟",
                MessageBoxButtons.CancelAndOk, MessageType.Error) as MessageBox;

            messageBox.onClose += dialogBox =>
            {
                if ((dialogBox as MessageBox).selectedButton != MessageBoxButtons.Ok) return;
                // EnableChat only sends the server request; the user has to press the send or
                // sticker button again afterwards.
                EnableChat();
            };
        }

        private void ReportUser()
        {
            ServiceResponse serviceResponse = null;

            _serviceRunner
                .Run(_gameService.ReportGameChat(game.id,
                    response => { serviceResponse = response; })
                    , false, AsyncTaskPriority.High)
                .onFinish = () =>
            {
                if (serviceResponse.isHandled) return true;

                if (serviceResponse.isSucceeded)
                {
                    // A successful report also marks the chat blocked locally, so the popup menu's
                    // first item will read as unblock.
                    _chatData.reportedChat = _chatData.blockedChat = true;
                    return true;
                }

                var messageBoxResult =
                    _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);

                messageBoxResult.onRetry = () =>
                {
                    if (serviceResponse.isInternetNotReachable)
                        ReportUser();
                    else
                        _applicationService.Restart();
                };
                messageBoxResult.onQuit = _applicationService.Quit;

                return true;
            };
        }

        private IEnumerator ScrollDownOnEndOfFrame()
        {
            yield return new WaitForEndOfFrame();
            scrollRect.verticalNormalizedPosition = 0f;
        }

        /// <summary>
        /// The message arrives already encoded as text or sticker; the retry below passes the same
        /// encoded string back in.
        /// </summary>
        private void SendMessage(string message)
        {
            if (!_accountService.data.chatEnabled)
            {
                PromptUserToEnableChat();
                return;
            }

            ServiceResponse serviceResponse = null;

            _serviceRunner
                .Run(_gameService.SendGameMessage(message, game.id, response => { serviceResponse = response; })
                    , false, AsyncTaskPriority.High)
                .onFinish = () =>
            {
                if (serviceResponse.isHandled) return true;

                if (serviceResponse.isSucceeded)
                {
                    // On success the sent message is added locally with the current server time
                    // instead of being read back from the server.
                    var chatMessageModel = new ChatMessageModel
                    {
                        message = message,
                        userId = _accountService.userId,
                        createdDate = ServerTime.now
                    };

                    _listView.AddItem(chatMessageModel);
                    StartCoroutine(ScrollDownOnEndOfFrame());

                    return true;
                }

                MessageBoxResult messageBoxResult = null;

                // SendMessageFailed shows the server's error message as a warning with no retry,
                // while every other failure gets the retry-or-quit prompt.
                if (serviceResponse.resultCode == ApiResultCode.SendMessageFailed)
                    messageBoxResult = _serviceRunner.Prompt(serviceResponse.errorMessage, RetryMode.NoRetry,
                        MessageType.Warning);
                else
                    messageBoxResult =
                        _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);

                messageBoxResult.onRetry = () =>
                {
                    if (serviceResponse.isInternetNotReachable)
                        SendMessage(message);
                    else
                        _applicationService.Restart();
                };
                messageBoxResult.onQuit = _applicationService.Quit;

                return true;
            };
        }

        /// <summary>
        /// Only the initial open sets up the page; later calls leave the header and list as they
        /// are.
        /// </summary>
        public override void OnOpen(bool initial)
        {
            if (initial)
            {
                gameObject.SetActive(true);

                var competitor = game.GetCompetitor(_accountService.userId);

                // With no competitor in the game, the header shows the placeholder competitor's
                // identity with zeroed numeric fields.
                if (competitor == null)
                    competitorUserInfo.Set(_unspecifiedCompetitor.id, _unspecifiedCompetitor.displayName,
                        _unspecifiedCompetitor.avatarPartIds, 0, 0, 0);
                else
                    competitorUserInfo.Set(competitor.id, competitor.displayName, competitor.avatarPartIds,
                        0, competitor.level, 0);

                // Clears any keyboard request left from an earlier session so OnGUI does not open
                // a keyboard on arrival.
                _touchScreenKeyboardActive = false;

                UpdateUI();
            }
        }

        public void Open(IPage parent, GameChatServiceOutput chatData)
        {
            // Stored before the base open so that UpdateUI, reached from OnOpen, can read
            // _chatData.messages.
            _chatData = chatData;
            base.Open(parent);
        }

        protected override void CloseQuery()
        {
            base.CloseQuery();
        }

        protected override void OnClose()
        {
            // Hides the page, matching the SetActive(true) in the initial OnOpen.
            gameObject.SetActive(false);
            base.OnClose();
        }
    }
}
