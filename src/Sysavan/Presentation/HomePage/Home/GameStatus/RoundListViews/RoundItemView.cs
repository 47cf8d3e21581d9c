/*
 * One round row in the game status list: two placeholders receive the left and right turn-state
 * views, and an icon shows the round's category. Set makes the row fully visible and clickable.
 * SetAsInactive dims all child canvas groups to invactiveAlpha, stops them taking raycasts and
 * hides the icon.
 */
using Sysavan.Core.Views;
using Sysavan.Domain.Enums;
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.GameStatus.RoundListViews
{
    public class RoundItemView : MonoBehaviour, IItemView
    {
        public Button     button;
        public Image      categoryImage;
        public RectTransform leftPlaceholder;
        public RectTransform rightPlaceholder;
        public float      invactiveAlpha = 0.75f;

        CanvasGroup[] _canvasGroups;
        CategoryDescriptor _categoryDescriptor;

        /// <summary>
        /// Found once on first use and cached, so canvas groups added later are not included.
        /// </summary>
        CanvasGroup[] canvasGroups => _canvasGroups ?? (_canvasGroups = GetComponentsInChildren<CanvasGroup>());

        [Inject]
        public void InjectServices(CategoryDescriptor categoryDescriptor)
        {
            _categoryDescriptor = categoryDescriptor;
        }

        //IIemView
        public void RegisterOnClick( Action onClick )
        {
            // The null-conditional calls let the row work without a button; existing listeners are
            // removed so repeated registration keeps a single handler.
            button?.onClick.RemoveAllListeners();
            button?.onClick.AddListener(() => onClick());
        }

        public void Set(RectTransform leftTurnStateView, RectTransform rightTurnStateView, Category? category)
        {
            // Resetting every group here undoes an earlier SetAsInactive when a view is reused.
            Array.ForEach(canvasGroups, (c) =>
            {
                c.alpha = 1;
                c.blocksRaycasts = true;
            });

            // Passing false keeps the views' local layout values instead of their world position;
            // a null view leaves its placeholder empty.
            leftTurnStateView?.SetParent(leftPlaceholder, false);
            rightTurnStateView?.SetParent(rightPlaceholder, false);

            categoryImage.gameObject.SetActive(category.HasValue);
            if (category.HasValue)
            {
                categoryImage.sprite = _categoryDescriptor.Get(category.Value).icon;
            }
        }

        public void SetAsInactive()
        {
            Array.ForEach(canvasGroups, (c) =>
            {
                c.alpha = invactiveAlpha;
                c.blocksRaycasts = false;
            });

            categoryImage.gameObject.SetActive(false);
        }
    }
}
