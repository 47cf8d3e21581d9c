/*
 * Renders one badge in the picker list as a clickable button. When selected, it tints the button's
 * target graphic with selectColor, and when deselected it restores the color that graphic had at
 * Awake. Set(badgeId, selected) fills in the badge and the highlight together, and RegisterOnClick
 * swaps in a single click handler.
 */
using Sysavan.Presentation.GroupViews;
using Sysavan.Core.Views;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Dialogs
{
    public class GroupBadgeItemView : GroupBadgeView, IItemView
    {
        public Button button;

        public Color selectColor;

        /// <summary>
        /// Captured in Awake from the target graphic, so deselecting returns the graphic to its
        /// original prefab tint.
        /// </summary>
        private Color _defaultColor;

        private bool _selected;

        public bool selected
        {
            get => _selected;
            set
            {
                _selected = value;
                targetGraphic.color = (value ? selectColor : _defaultColor);
            }
        }

        public Graphic targetGraphic => button.targetGraphic;

        public void RegisterOnClick(Action onClick)
        {
            // Clearing first keeps exactly one handler even when a recycled view is registered
            // again.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                onClick();
            });
        }

        public void Set(int badgeId, bool selected)
        {
            Set(badgeId);

            this.selected = selected;
        }

        private void Awake()
        {
            this._defaultColor = targetGraphic.color;
        }
    }
}
