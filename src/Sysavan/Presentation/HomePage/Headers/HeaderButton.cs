/*
 * Header control with a main button and an add button; each forwards its Unity click to a C# event
 * that the header subscribes to in its Start.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Headers
{
    public class HeaderButton : MonoBehaviour
    {
        public Button addButton;
        public TextMeshProUGUI amountText;
        public Button button;

        public event Action onAddClick;
        public event Action onClick;

        private void Start()
        {
            button?.onClick.AddListener(() => onClick?.Invoke());
            addButton?.onClick.AddListener(() => onAddClick?.Invoke());
        }
    }
}
