/*
 * Base cell for group chat event rows in an EnhancedScroller list. The scroller calls Inject on a
 * view before each Set; Set stores the event and fills the elapsed-time date label, and subclasses
 * write their caption after calling it. RefreshCellView re-renders the date against ServerTime.now
 * whenever the scroller refreshes its active cells. The button's click goes to the overridable
 * OpenUserDialogBox, and ResolveDisplayName lets captions show a name even when the event carries
 * none.
 */
using System;
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Json;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Groups;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Groups.Group.Chat.EventViews {
    public abstract class GroupEventView : EnhancedScrollerCellView {
        protected IAccountService accountService;
        protected DiContainer diContainer;
        protected IGroupService groupService;
        protected IJsonService jsonService;

        public Button button;
        public TextMeshProUGUI captionText;
        public TextMeshProUGUI dateText;
        public Action onDismiss;
        public Action onPermissionNotAllowed;

        /// <summary>
        /// Guards Inject so that a recycled cell, which the scroller passes through Inject again on
        /// every reuse, is injected only once.
        /// </summary>
        private bool _injected;
        public Services.Models.Groups.Events.GroupEvent data => groupEvent.data;
        public GroupEventServiceOutput groupEvent { get; protected set; }
        public long id => groupEvent.id;

        public void Inject(DiContainer diContainer) {
            if (_injected) return;
            diContainer.InjectGameObject(gameObject);
            _injected = true;
        }

        public bool IsCurrentUser(long userId) {
            return accountService.userId == userId;
        }

        public override void RefreshCellView() {
            SetCreatedDate(groupEvent.createdDate);
        }

        public virtual void Set(GroupEventServiceOutput groupEvent) {
            this.groupEvent = groupEvent;
            SetCreatedDate(groupEvent.createdDate);
        }

        protected void Dismiss() {
            onDismiss?.Invoke();
        }

        protected GroupDetailsMemberServiceOutput GetUser(long id) {
            return groupService.currentGroup?.GetMember(id);
        }

        /// <summary>
        /// Zenject calls this when InjectGameObject runs over the view's object; the services stay
        /// null until then, so Set and the click handler depend on Inject having run first.
        /// </summary>
        [Inject]
        protected void InjectServices(DiContainer diContainer, IJsonService jsonService, IAccountService accountService, IGroupService groupService) {
            this.diContainer = diContainer;
            this.jsonService = jsonService;
            this.accountService = accountService;
            this.groupService = groupService;
        }

        /// <summary>
        /// Plays the click sound, fetches the UserDialogBox, injects it and drops its canvas
        /// sorting order by one; overriding subclasses then call Open on the returned dialog.
        /// </summary>
        protected virtual UserDialogBox OpenUserDialogBox() {
            AudioPlayer.instance.Play("AudioClick");
            var dialog = DialogBoxManager.Get<UserDialogBox>("UserDialogBox");
            diContainer.InjectGameObject(dialog.gameObject);
            dialog.GetComponent<Canvas>().sortingOrder--;
            return dialog;
        }

        /// <summary>
        /// Display names may be missing from the server response.
        /// Therefore, they are resolved from the current account or the current group's members.
        /// </summary>
        protected string ResolveDisplayName(long userId, string userDisplayName) {
            // Worked case: for another user who is not in the current group and whose server name
            // is empty, displayName stays empty after stripping, and the result is the fallback
            // prefix followed by the id, for example 42.
            string displayName;
            if (IsCurrentUser(userId)) {
                displayName = accountService.data.displayName;
            } else {
                var user = GetUser(userId);
                displayName = user == null ? userDisplayName : user.displayName;
            }

            displayName = StringUtils.StripSurrogatePairs(displayName);

            if (!string.IsNullOrEmpty(displayName)) return displayName;
            return $"کاربر - {userId}";
        }

        /// <summary>
        /// Rebinds the dateText field to the given label before filling it, so later
        /// RefreshCellView calls update that label instead.
        /// </summary>
        protected void SetCreatedDate(DateTime? createdDate, TextMeshProUGUI dateText) {
            this.dateText = dateText;
            SetCreatedDate(createdDate);
        }

        protected virtual void Start() {
            // Clearing existing listeners first leaves this single handler, which calls the
            // most-derived OpenUserDialogBox and discards its result.
            button?.onClick.RemoveAllListeners();
            button?.onClick.AddListener(() => OpenUserDialogBox());
        }

        private void SetCreatedDate(DateTime? createdDate) {
            dateText.gameObject.SetActive(createdDate.HasValue);

            if (createdDate.HasValue) {
                dateText.text = DateTimeUtils.ToPersianElapsedTimeString(createdDate.Value, ServerTime.now);
            }
        }
    }
}
