/*
 * Item view for FAQ lists that shows one title and forwards its button click.
 */
using Sysavan.Core.Views;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Settings
{
    public class FAQItemView : MonoBehaviour, IItemView
    {
        public Button button;
        public TextMeshProUGUI titleText;

        public void RegisterOnClick(Action onClick)
        {
            // Clearing first stops a re-registered view from also invoking older callbacks.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => { onClick(); });
        }

        public void Set(string title)
        {
            titleText.text = title;
        }
    }
}
