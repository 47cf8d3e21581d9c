/*
 * Represents one row of the friends scroller. The scroll controller injects it once, sets its
 * click callbacks, then calls Set, which fills the user info view and rewires both buttons.
 * Because the scroller reuses cell instances, every Set clears the old button listeners before
 * adding new ones, so a recycled cell reports only its current data index.
 */
using Sysavan.Presentation.Avatars;
using Sysavan.Services.Models.Startup.GameData;
using EnhancedUI.EnhancedScroller;
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.Friends.FriendList
{
    public class FriendItemView : EnhancedScrollerCellView
    {
        #region FIELDS
        public Button button;
        public Action<FriendItemView> onClick;
        public Action<FriendItemView> onRemoveClick;
        public Button removeButton;
        public UserInfoView userInfoView;
        /// <summary>
        /// Guards Inject so that a recycled cell is injected only on its first use.
        /// </summary>
        private bool _injected;
        #endregion

        #region FUNCTIONS
        public void Inject(DiContainer diContainer)
        {
            if (_injected)
                return;

            diContainer.InjectGameObject(gameObject);
            _injected = true;
        }

        public void RegisterOnClick()
        {
            button.onClick.RemoveAllListeners();

            button.onClick.AddListener(() =>
            {
                onClick?.Invoke(this);
            });
        }

        public void Set(FriendServiceModel data)
        {
            userInfoView.Set(data.id, data.displayName, data.avatarPartIds, 0, data.level, data.score);

            removeButton.onClick.RemoveAllListeners();
            removeButton.onClick.AddListener(() =>
            {
                onRemoveClick.Invoke(this);
            });
            RegisterOnClick();
        }
        #endregion
    }
}
