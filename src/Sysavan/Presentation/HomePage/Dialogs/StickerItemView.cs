/*
 * A reusable list cell that shows one sticker's sprite on a button; RegisterOnClick removes all
 * earlier listeners before adding the new one, so a reused cell fires only its latest callback.
 */
using System;
using Sysavan.Core.Views;
using Sysavan.Services.Models.Messaging;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Dialogs
{
    public class StickerItemView : MonoBehaviour, IItemView
    {
        public Button button;public Image stickerImage;

        public void RegisterOnClick(Action onClick)
        {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => onClick());
        }

        public void Set(StickerDescriptor sticker)
        {
            stickerImage.sprite = sticker.sprite;
        }
    }
}
