/*
 * Circle showing whether one answer was correct or wrong, using the colours and icon of the
 * matching ButtonState.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Home.GameStatus.RoundListViews.TurnStates
{
    public class AnswerResultIndicator : MonoBehaviour
    {
        [Serializable]
        public struct ButtonState
        {
            public Color color;
            public Color highlight;
            public Sprite icon;
        }

        public Image backgroundImage;
        public ButtonState correctState;
        public Image highlightImage;
        public Image iconImage;
        public Action onClick;
        public ButtonState wrongState;

        public Button button { get; private set; }

        public void DisplayAs(bool correct)
        {
            // Background and highlight images are optional and skipped when unassigned; the icon
            // image must be set.
            if (backgroundImage)
                backgroundImage.color = correct ? correctState.color : wrongState.color;

            if(highlightImage)
                highlightImage.color = correct ? correctState.highlight : wrongState.highlight;

            iconImage.sprite = correct ? correctState.icon : wrongState.icon;
        }

        void Awake()
        {
            button = GetComponent<Button>();

            if (button)
            {
                // The listener reads onClick at click time, so onClick can be assigned after
                // Awake; while it is null a click does nothing.
                button.onClick.AddListener(() => onClick?.Invoke());
            }
        }
    }
}
