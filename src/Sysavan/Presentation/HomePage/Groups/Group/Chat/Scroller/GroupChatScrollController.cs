/*
 * Serves as the EnhancedScroller delegate for the group chat, mapping each event to a prefab view
 * and a row height. Reload stores the event list and has ViewHeight measure every event up front,
 * then reloads the scroller. The scroller in turn calls GetNumberOfCells, GetCellViewSize and
 * GetCellView against that same list. ViewPrefab picks prefabs by event type and by sender, while
 * ViewHeight measures text rows with hidden dummy labels. Awake must run before Reload, and Start
 * refreshes active cells every minute to keep date labels current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Core;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.HomePage.Groups.Group.Chat.EventViews;
using Sysavan.Services;
using Sysavan.Services.Models.Groups;
using Sysavan.Services.Models.Groups.Events;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Groups.Group.Chat.Scroller {
    public class GroupChatScrollController : MonoBehaviour, IEnhancedScrollerDelegate {

        #region Types

        /// <summary>
        /// Caches row heights: per event id for rows whose height depends on their text, and per
        /// event type for fixed rows. Get throws KeyNotFoundException for an event that was never
        /// passed to Calculate.
        /// </summary>
        private class ViewHeight {
            private readonly GroupChatScrollController _scroller;
            private Dictionary<long, float> _dynamicHeights = new Dictionary<long, float>();
            private Dictionary<GroupEventType, float> _staticHeights = new Dictionary<GroupEventType, float>();

            /// <summary>
            /// Off-screen copies of the prefab text components, created on first use and reused to
            /// measure each text's preferred height.
            /// </summary>
            private TextMeshProUGUI _dummyTextMessageText;
            private TextMeshProUGUI _dummyRequestJoinText;

            public ViewHeight(GroupChatScrollController scroller) {
                _scroller = scroller;
            }

            /// <summary>
            /// Hides the dummy labels after a measuring pass; Calculate turns them back on before
            /// it measures again.
            /// </summary>
            public void FinalizeCalculate() {
                _dummyTextMessageText?.gameObject.SetActive(false);
                _dummyRequestJoinText?.gameObject.SetActive(false);
            }

            public void ClearDynamicHeightCache() {
                _dynamicHeights.Clear();
            }

            public void Calculate(GroupEventServiceOutput groupEvent) {

                if (groupEvent.type == GroupEventType.Message && (groupEvent.data as MessageGroupEvent).message.type == Services.Models.Messaging.MessageType.Text) {
                    var view = _scroller._viewPrefab.Get(groupEvent) as TextMessageGroupEventView;
                    var viewSize = view.messageText.rectTransform.rect.size;
                    if (!_dummyTextMessageText) {
                        var scrollerSize = _scroller.GetComponent<RectTransform>().rect;
                        // The usable width is the scroller width minus the left and right padding,
                        // plus the prefab text rect's width; for example 400 - 10 - 10 + (-60) =
                        // 320.
                        var width = scrollerSize.width - _scroller._scroller.padding.left - _scroller._scroller.padding.right;
                        _dummyTextMessageText = UnityEngine.Object.Instantiate<TextMeshProUGUI>(view.messageText, _scroller.transform, worldPositionStays: false);
                        _dummyTextMessageText.name = "[Dummy TextMessage Text]";
                        var textRectTransform = _dummyTextMessageText.GetComponent<RectTransform>();
                        // With both anchors collapsed to the bottom-left,
                        // SetSizeWithCurrentAnchors sets an absolute width rather than an offset
                        // from the parent.
                        textRectTransform.anchorMax = textRectTransform.anchorMin = new Vector2(0f, 0f);
                        textRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width + viewSize.x);
                    }

                    if (!_dummyTextMessageText.gameObject.activeSelf) {
                        _dummyTextMessageText.gameObject.SetActive(true);
                    }

                    var messageText = _scroller._messagingService.GetTextFromMessage((groupEvent.data as MessageGroupEvent).message);
                    _dummyTextMessageText.text = StringUtils.StripSurrogatePairs(messageText);
                    var preferred = _dummyTextMessageText.GetPreferredValues();
                    // Subtracting the prefab rect height adds back the row's space around the
                    // text. A preferred height of 140 with a rect height of -40 gives 180, which
                    // stays 180 against a minHeight of 100. A preferred height of 50 gives 90,
                    // which is raised to 100.
                    float height = preferred.y - viewSize.y;
                    _dynamicHeights[groupEvent.id] = Mathf.Max(height, view.minHeight);
                } else if (groupEvent.type == GroupEventType.RequestJoining) {
                    var view = _scroller._viewPrefab.Get(groupEvent) as RequestJoinGroupEventView;
                    var viewSize = view.requestMessageText.rectTransform.rect.size;
                    if (!_dummyRequestJoinText) {
                        var scrollerSize = _scroller.GetComponent<RectTransform>().rect;
                        var width = scrollerSize.width - _scroller._scroller.padding.left - _scroller._scroller.padding.right;
                        _dummyRequestJoinText = UnityEngine.Object.Instantiate<TextMeshProUGUI>(view.requestMessageText, _scroller.transform, worldPositionStays: false);
                        _dummyRequestJoinText.name = "[Dummy RequestJoin Text]";
                        var textRectTransform = _dummyRequestJoinText.GetComponent<RectTransform>();
                        textRectTransform.anchorMax = textRectTransform.anchorMin = new Vector2(0f, 0f);
                        textRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width + viewSize.x);
                    }

                    if (!_dummyRequestJoinText.gameObject.activeSelf) {
                        _dummyRequestJoinText.gameObject.SetActive(true);
                    }

                    _dummyRequestJoinText.text = StringUtils.StripSurrogatePairs((groupEvent.data as RequestJoiningGroupEvent).message);
                    var preferred = _dummyRequestJoinText.GetPreferredValues();
                    float height = preferred.y - viewSize.y;
                    _dynamicHeights[groupEvent.id] = Mathf.Max(height, view.minHeight);
                } else {
                    // Fixed-height rows are measured once per type from the prefab's
                    // LayoutElement.minHeight and are never recalculated.
                    if (_staticHeights.ContainsKey(groupEvent.type)) return;
                    _staticHeights[groupEvent.type] = _scroller._viewPrefab.Get(groupEvent).GetComponent<LayoutElement>().minHeight;
                }
            }

            public float Get(GroupEventServiceOutput groupEvent) {
                // Uses the same test as Calculate, so each event reads the cache it was written
                // to.
                if (groupEvent.type == GroupEventType.Message && (groupEvent.data as MessageGroupEvent).message.type == Services.Models.Messaging.MessageType.Text
                    || groupEvent.type == GroupEventType.RequestJoining) {
                    return _dynamicHeights[groupEvent.id];
                }

                return _staticHeights[groupEvent.type];
            }

        }

        [Serializable]
        private class ViewPrefab {
            public StickerMessageGroupEventView currentUserStickerMessage;
            public TextMessageGroupEventView currentUserTextMessage;
            public StickerMessageGroupEventView otherUserStickerMessage;
            public TextMessageGroupEventView otherUserTextMessage;
            public GroupChatViewPrefab[] singleViewPrefabs;

            private GroupChatScrollController _scroller;
            private Dictionary<GroupEventType, GroupEventView> _singleViewPrefabTable;

            /// <summary>
            /// A message picks the current-user or the other-user prefab by sender id, and a
            /// message type other than text or sticker falls through to return null. Any other
            /// event uses the table, which throws KeyNotFoundException for an unmapped type.
            /// </summary>
            public GroupEventView Get(GroupEventServiceOutput model) {
                if (model.type == GroupEventType.Message) {
                    var messageGroupEvent = (MessageGroupEvent)model.data;

                    var isCurrentUser = messageGroupEvent.user.id == _scroller._accountService.userId;
                    switch (messageGroupEvent.message.type) {
                        case Services.Models.Messaging.MessageType.Text:
                            return !isCurrentUser ? otherUserTextMessage : currentUserTextMessage;
                        case Services.Models.Messaging.MessageType.Sticker:
                            return !isCurrentUser ? otherUserStickerMessage : currentUserStickerMessage;
                    }
                } else {
                    return _singleViewPrefabTable[model.type];
                }

                return null;
            }

            public void Initialize(GroupChatScrollController scroller) {
                _scroller = scroller;
                // ToDictionary throws ArgumentException if two entries share the same type.
                _singleViewPrefabTable = singleViewPrefabs.ToDictionary(k => k.type, e => e.view);
            }
        }
        #endregion

        private IAccountService _accountService;
        private IMessagingService _messagingService;
        private List<GroupEventServiceOutput> _data;
        private DiContainer _diContainer;
        private EnhancedScroller _scroller;
        private ViewHeight _viewHeight;
        [SerializeField]
        private ViewPrefab _viewPrefab;

        public EnhancedScroller.TweenType jumpEasing;
        public Action<long> onDismiss;
        public Action<long> onPermissionNotAllowed;
        public float jumpTweenTime = 1f;

        [Inject]
        public void InjectServices(DiContainer diContainer, IAccountService accountService, IMessagingService messagingService) {
            _diContainer = diContainer;
            _accountService = accountService;
            _messagingService = messagingService;
        }

        public float scrollPosition {
            get { return _scroller.ScrollPosition; }
            set { _scroller.ScrollPosition = value; }
        }

        public float scrollSize {
            get { return _scroller.ScrollSize; }
        }

        /// <summary>
        /// For example, with ScrollSize 2000, position 1925, a last row of 70 and bottom padding of
        /// 10, the remaining 75 is less than 80, so the result is true.
        /// </summary>
        public bool IsReachedLastView() {
            if (_data is null) return true;
            if (_data.Count == 0) return true;
            float viewHeight = _viewHeight.Get(_data.Last());
            return _scroller.ScrollSize - _scroller.ScrollPosition < (viewHeight + _scroller.padding.bottom);
        }

        public void JumpToButtom() {
            _scroller.JumpToDataIndex(_data.Count() - 1, 1f, 0f, true, jumpEasing, jumpTweenTime);
        }

        /// <summary>
        /// Scroll to last element
        /// </summary>
        public void Reload(List<GroupEventServiceOutput> data, bool keepScrollPosition = false) {
            // The list is kept by reference and read by the delegate methods; every event in it is
            // measured before the scroller reloads, because GetCellViewSize reads only the cache.
            _data = data;
            // The dynamic cache is cleared only for a null list; otherwise its entries are
            // overwritten per event id.
            if (_data is null) _viewHeight.ClearDynamicHeightCache();
            _data?.ForEach(d => _viewHeight.Calculate(d));
            _viewHeight.FinalizeCalculate();
            // A normalized position of 1 places the view at the end of the list, while
            // keepScrollPosition reuses the current normalized position.
            _scroller.ReloadData(keepScrollPosition ? _scroller.NormalizedScrollPosition : 1f);
        }

        /// <summary>
        /// The prefab table is initialized before ViewHeight is created, because height calculation
        /// looks up prefabs through it.
        /// </summary>
        private void Awake() {
            _scroller = GetComponent<EnhancedScroller>();
            _viewPrefab.Initialize(this);
            _viewHeight = new ViewHeight(this);
        }

        private System.Collections.IEnumerator Start() {
            _scroller.Delegate = this;
            // Refreshes the date labels of active cells every 60 seconds, first after 60 seconds.
            InvokeRepeating(nameof(UpdateViewDateTimes), 60f, 60f);
            // Waiting for the end of the frame lets the scroller lay out before it jumps to the
            // bottom by setting ScrollPosition to ScrollSize.
            yield return new WaitForEndOfFrame();
            _scroller.ScrollPosition = _scroller.ScrollSize;
        }

        private void UpdateViewDateTimes() {
            _scroller.RefreshActiveCellViews();
        }

        /// <summary>
        /// Reuses or creates a view from the chosen prefab and injects it once. Because cells are
        /// recycled, the callbacks are rebound on every call, and the closures capture this event's
        /// id so that onDismiss and onPermissionNotAllowed report the right event.
        /// </summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {
            var model = _data[dataIndex];
            var view = scroller.GetCellView(_viewPrefab.Get(model)) as GroupEventView;
            view.name = $"{model.type} {model.id}";

            view.Inject(_diContainer);

            view.onDismiss = () => onDismiss(model.id);
            view.onPermissionNotAllowed = () => onPermissionNotAllowed(model.id);
            view.Set(model);

            return view;
        }

        /// <summary>
        /// Reads the height that Reload cached; calling this for an event that Reload did not
        /// measure throws.
        /// </summary>
        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
            var groupEvent = _data[dataIndex];
            return _viewHeight.Get(groupEvent);
        }

        public int GetNumberOfCells(EnhancedScroller scroller) {
            return _data?.Count ?? 0;
        }
    }
}
