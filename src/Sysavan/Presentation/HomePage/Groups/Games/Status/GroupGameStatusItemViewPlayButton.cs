/*
 * Drives a status row's play button. Set hides the button for the Disable state; otherwise it
 * rebinds the click callback and applies the style whose state matches, looked up in the
 * inspector-filled styles array. A style sets the caption, its color, the background sprite, and
 * whether the price and coin icon show.
 */
using System;
using Sysavan.Services.Models.GroupGames.Users;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Groups.Games.Status
{
    [Serializable]
    public struct GroupGameStatusItemViewPlayButtonStyle
    {
        public Sprite backgroundSprite;
        public string caption;
        public Color captionOutlineColor;
        public bool showPrice;
        public GroupGameStatusPlayState state;

        public void Apply(GroupGameStatusItemViewPlayButton button)
        {
            button.captionText.text = caption;
            button.captionText.color = captionOutlineColor;
            button.backgroundImage.sprite = backgroundSprite;
            button.priceText.gameObject.SetActive(showPrice);
            button.coinImage.gameObject.SetActive(showPrice);
        }
    }
    
    [RequireComponent(typeof(Button))]
    public class GroupGameStatusItemViewPlayButton : MonoBehaviour
    {
        public Image backgroundImage;
        public TextMeshProUGUI captionText;
        public Image coinImage;
        public TextMeshProUGUI priceText;
        public GroupGameStatusItemViewPlayButtonStyle[] styles;

        private Button _button;
        
        /// <summary>
        /// Looks up the Button once and caches it; RequireComponent keeps one on the object.
        /// </summary>
        public Button button => _button ? _button : _button = GetComponent<Button>();

        public void Set(GroupGameStatusPlayState state, string price, Action OnButtonClicked)
        {
            if (state == GroupGameStatusPlayState.Disable)
            {
                gameObject.SetActive(false);
                return;
            }

            // Clearing listeners first stops repeated Set calls from stacking click handlers.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => OnButtonClicked());
            FindStyle(state).Apply(this);

            // Only Play writes the price. Other states keep the previous text, which is visible
            // only if their style has showPrice.
            if (state == GroupGameStatusPlayState.Play)
            {
                priceText.text = price;
            }

            gameObject.SetActive(true);
        }

        /// <summary>
        /// Array.Find returns a default style when none matches, with a null sprite and caption and
        /// the price hidden.
        /// </summary>
        private GroupGameStatusItemViewPlayButtonStyle FindStyle(GroupGameStatusPlayState state)
        {
            return Array.Find(styles, s => s.state == state);
        }
    }
}
