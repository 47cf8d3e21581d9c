/*
 * Displays one result light whose sprite follows its state. In the highlight state it also shows
 * an extra image whose alpha pulses in an endless loop.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Home.GetReady
{
    public class QuestionLight : MonoBehaviour
    {
        #region Fields

        public Sprite correctSprite;
        public Sprite emptySprite;
        public Image highlightImage;
        public Image image;
        public Sprite wrongSprite;

        public QuestionLightState state
        {
            get => _state;
            set
            {
                // The highlight image is active only in Highlight. Leaving that state hides the
                // image but does not stop its tween.
                highlightImage.gameObject.SetActive(value == QuestionLightState.Highlight);
                _state = value;
                switch (value)
                {
                    case QuestionLightState.Empty:
                        image.sprite = emptySprite;
                        break;
                    case QuestionLightState.Correct:
                        image.sprite = correctSprite;
                        break;
                    case QuestionLightState.Wrong:
                        image.sprite = wrongSprite;
                        break;
                    case QuestionLightState.Highlight:
                        image.sprite = emptySprite;
                        // The fade tween is built once with the ease current at that moment, so
                        // later changes to ease do not affect it. On reuse it needs Play, because
                        // Rewind in OnDisable leaves it paused.
                        if (_tweener == null)
                            _tweener = highlightImage.DOFade(0f, .5f).SetLoops(-1, LoopType.Yoyo).SetEase(ease);
                        else
                            _tweener.Play();
                        break;
                    default:
                        break;
                }
            }
        }

        public Ease ease = Ease.InOutCirc;

        private QuestionLightState _state;
        private Tweener _tweener;

        #endregion

        #region Unity's methods

        private void OnDisable()
        {
            // Restores the highlight image's starting alpha when the light is disabled. The null
            // check covers lights that were never highlighted.
            _tweener?.Rewind(true);
        }

        #endregion
    }
}
