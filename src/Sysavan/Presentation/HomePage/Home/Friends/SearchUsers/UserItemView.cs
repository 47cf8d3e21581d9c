/*
 * One row of the search results scroller. Set fills the user info view, applies the current-user
 * flag, and rebuilds the click listener. The flag's setter shows a tag and recolors the button
 * graphic, and a row marked as the current user gets no click listener.
 */
using Sysavan.Presentation.Avatars;
using Sysavan.Services.Models.Users;
using EnhancedUI.EnhancedScroller;
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.Friends.SearchUsers
{
    public class UserItemView : EnhancedScrollerCellView
    {
        #region FIELDS
        public Button button;
        public GameObject currentUserTag;
        public Color currentUserTagColor;
        public Action<UserItemView> onClick;
        public UserInfoView userInfoView;
        private bool _injected;
        /// <summary>
        /// The button graphic's color at the first time isCurrentUser is set; it is restored
        /// whenever the flag is turned off.
        /// </summary>
        private Color? _defaultTargetColor;
        #endregion

        #region PROPERTIES
        public bool isCurrentUser
        {
            get
            {
                return currentUserTag.activeSelf;
            }
            set
            {
                currentUserTag.SetActive(value);
                // Recording the default only once keeps it from being overwritten with
                // currentUserTagColor on a recycled cell.
                if (!_defaultTargetColor.HasValue)
                    _defaultTargetColor = button.targetGraphic.color;
                button.targetGraphic.color = value ? currentUserTagColor : _defaultTargetColor.Value;
            }
        }
        #endregion

        #region FUNCTIONS
        public void Inject(DiContainer diContainer)
        {
            if (_injected)
                return;

            diContainer.InjectGameObject(gameObject);
            _injected = true;
        }

        public void Set(UsersSearchServiceOutput data, bool isCurrentUser)
        {
            userInfoView.Set(data.id, data.displayName, data.avatarPartIds, 0, data.level, data.score);
            this.isCurrentUser = isCurrentUser;

            RegisterOnClick();
        }

        private void RegisterOnClick()
        {
            button.onClick.RemoveAllListeners();

            // Listeners are cleared first, so a current-user row stays unclickable even if the
            // cell was clickable in an earlier use.
            if (isCurrentUser) return;

            button.onClick.AddListener(() =>
            {
                onClick?.Invoke(this);
            });
        }
        #endregion
    }
}
