/*
 * A list cell that shows one sticker pack's icon; RegisterOnClick replaces any earlier listeners,
 * so a reused cell raises only its newest click callback.
 */
using System;
using Sysavan.Core.Views;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Dialogs
{
    public class StickerPackItemView : MonoBehaviour, IItemView
    {
        public Button button;public Image stickerPackImage;

        public void RegisterOnClick(Action onClick)
        {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => onClick());
        }

        public void Set(Sprite icon)
        {
            stickerPackImage.sprite = icon;
        }
    }
}
