/*
 * Clickable list item view that shows a title and an icon, and whose click callback can be
 * replaced.
 */
using System;
using Sysavan.Core.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Settings
{
    public class CategoryItemView : MonoBehaviour, IItemView
    {
        public Button button;
        public Image iconImage;
        public TextMeshProUGUI titleText;


        public void RegisterOnClick(Action onClick)
        {
            // Clearing first means a reused view runs only the latest callback instead of piling
            // up old ones.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => { onClick(); });
        }

        public void Set(string title, Sprite icon)
        {
            titleText.text = title;
            iconImage.sprite = icon;
        }
    }
}
