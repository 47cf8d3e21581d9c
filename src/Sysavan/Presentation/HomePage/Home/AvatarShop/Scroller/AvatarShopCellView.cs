/*
 * One scroller row of avatar shop slots; each slot is filled from a shared list starting at a row
 * offset and registered with the shop's singleton UI.
 */
using System.Collections.Generic;
using Sysavan.AvatarTest;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.AvatarShop.Scroller
{
    public class AvatarShopCellView : EnhancedScrollerCellView
    {
        public ShopAvatar[] rowCellViews;

        private bool _injected;
        private List<AvatarShopModel> _data;
        private int _startingIndex;

        /// <summary>
        /// The scroller reuses cells, so injection runs only once per instance.
        /// </summary>
        public void Inject(DiContainer diContainer)
        {
            if (_injected)
            {
                return;
            }

            diContainer.InjectGameObject(gameObject);

            _injected = true;
        }

        /// <summary>
        /// Slot i shows data[startingIndex + i], or null past the end: with 7 items and
        /// startingIndex 6, slot 0 is filled and slots 1 and 2 are empty. Only filled slots are
        /// added to ShopAvatars and given the preview and select callbacks.
        /// </summary>
        public void SetData(List<AvatarShopModel> data, int startingIndex)
        {
            _data = data;
            _startingIndex = startingIndex;

            for (var i = 0; i < rowCellViews.Length; i++)
            {
                rowCellViews[i].Set(startingIndex + i < data.Count ? data[startingIndex + i] : null);

                if (startingIndex + i >= data.Count) continue;

                AvatarShopUI.Instance.ShopAvatars.Add(rowCellViews[i]);

                rowCellViews[i].PreviewOnClick = AvatarShopUI.Instance.Preview;
                rowCellViews[i].SelectOnClick = AvatarShopUI.Instance.Select;
            }
        }
    }
}
