/*
 * A recyclable scroller cell that shows one group's info and reports clicks through onClick.
 * Whether it marks the current group is stored in the visibility of currentGroupTag, which also
 * sets the button's background color and decides whether a click listener is attached.
 */
using System;
using Sysavan.Presentation.GroupViews;
using Sysavan.Services.Models.Groups;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Groups.Browse.Search
{
    public class GroupItemView : EnhancedScrollerCellView
    {
        public Color defaultBackgroundColor = Color.white;
        public GameObject currentGroupTag;
        public Color currentGroupTagColor;
        public GroupInfoView groupInfoView;
        public Action<GroupItemView> onClick;

        public Button button;
        private bool _injected;

        public bool isCurrentGroup
        {
            get { return currentGroupTag.activeSelf; }
            set
            {
                currentGroupTag.SetActive(value);
                button.targetGraphic.color = value ? currentGroupTagColor : defaultBackgroundColor;
            }
        }

        public void Inject(DiContainer diContainer)
        {
            // Cells are reused by the scroller, so the container injects the game object only on
            // the first call.
            if (_injected)
            {
                return;
            }

	        diContainer.InjectGameObject(gameObject);
            _injected = true;
        }

        public void Set(long groupId, string title, int memberCount, int totalScore, int badge, bool isCurrentGroup)
        {
            groupInfoView.Set(title, badge, totalScore, memberCount, -1);
            this.isCurrentGroup = isCurrentGroup;
        }

        public void Set(GroupServiceOutput data, bool isCurrentGroup)
        {
            groupInfoView.Set(data.title, data.badge, data.totalScore, data.memberCount, -1);
            this.isCurrentGroup = isCurrentGroup;

            RegisterOnClick();
        }

        private void RegisterOnClick()
        {
            // Old listeners are cleared first so a recycled cell never reports a previous group;
            // the current group's cell gets no listener, so clicking it does nothing.
            button.onClick.RemoveAllListeners();

            if (isCurrentGroup)
            {
                return;
            }

            button.onClick.AddListener(() => { onClick?.Invoke(this); });
        }
    }
}
