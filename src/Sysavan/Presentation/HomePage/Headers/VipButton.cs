/*
 * Header VIP button whose icon reflects the VIP state and whose clicks are forwarded to onClick.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Headers
{
    public class VipButton : MonoBehaviour
    {
        public Button button;
        public Sprite disabledSprite;
        public Sprite enabledSprite;
        public Image iconImage;

        private bool _isEnabled;

        public bool isEnabled
        {
            get => _isEnabled;
            // Every set swaps the icon sprite, even when the value is unchanged; the button stays
            // clickable either way.
            set
            {
                _isEnabled = value;

                iconImage.sprite = value ? enabledSprite : disabledSprite;
            }
        }

        public event Action onClick;

        private void Start()
        {
            button?.onClick.AddListener(() => onClick?.Invoke());
        }
    }
}
