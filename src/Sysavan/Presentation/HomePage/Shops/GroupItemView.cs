/*
 * Shows one shop group, a banner label over a list of shop items built from the given models.
 * Initialize sets the banner text and builds a ListView with three delegates: one makes or reuses
 * an item view, one destroys a removed view, and one plays a click sound and then forwards the
 * clicked item. It then draws the list once with Refresh.
 */
using System;
using Sysavan.Core.Views;
using Sysavan.Presentation.Audios;
using TMPro;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.HomePage.Shops
{
    public class GroupItemView : MonoBehaviour
    {
        public ListView<ShopItemModel, ShopItemView> listView
        {
            get;
            private set;
        }

        [Header("ListView")]
        public ShopItemView itemViewPrefab;

        public Transform listViewContainer;

        public TextMeshProUGUI bannerText;

        public void Initialize(string packName,ShopItemModel[] items, Action<ShopItemModel> onClick)
        {
            // This overload passes packName a second time, as the amountUnit argument.
            Initialize(packName, packName, items, onClick);
        }

        public void Initialize(string packName, string amountUnit, ShopItemModel[] items, Action<ShopItemModel> onClick)
        {
            bannerText.text = packName;
            listView = new ListView<ShopItemModel, ShopItemView>(items,
            delegate (ShopItemModel item, ShopItemView view)
            {
                // The list view hands back its existing view for reuse when it has one, and a new
                // instance is created under the container only when that view is null.
                view = view ?? Instantiate(itemViewPrefab, listViewContainer);
                view.Set(item.price, item.amount, item.spriteId, item.category);
                return view;
            },
            delegate
            (ShopItemModel item, ShopItemView view)
            {
                Destroy(view.gameObject);
            },
            delegate (ShopItemModel item)
            {
                AudioPlayer.instance.Play("AudioClick");
                onClick?.Invoke(item);
            });
            // The views are created only here, after all delegates are in place.
            listView.Refresh();
        }


    }
}
