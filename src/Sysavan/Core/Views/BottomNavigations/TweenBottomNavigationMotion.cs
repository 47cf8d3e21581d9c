/*
 * Animates the bar's show or hide with DOTween. PlayVisibilityMotion chooses Show or Hide from the
 * target's isVisible, which SetVisibility has already updated. Each builds a sequence that tweens
 * the RectTransform's sizeDelta and fades the target's CanvasGroup together over duration. On
 * completion it logs timing and invokes onEnd, so BottomNavigation can apply the final alpha and
 * raycast state.
 */
using DG.Tweening;
using UnityEngine;

namespace Sysavan.Core.Views.BottomNavigations
{
    public class TweenBottomNavigationMotion : BottomNavigationMotion
    {
        public float duration = 0.5f;
        public Ease ease = Ease.InOutBack;


        private RectTransform _rectTransform;

        /// <summary>
        /// Looked up once from the target object and cached.
        /// </summary>
        private RectTransform rectTransform
        {
            get
            {
                if (!_rectTransform)
                {
                    _rectTransform = target.GetComponent<RectTransform>();
                }

                return _rectTransform;
            }
        }


        public override void PlayVisibilityMotion()
        {
            if (target.isVisible)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }


        private void Hide()
        {
            StartDebug();
            
            var sequence = DOTween.Sequence();

            // Snapping to the shown size first makes the bar always collapse from height 136 down
            // to -80, wherever a previous tween left it.
            rectTransform.sizeDelta = new Vector2(0, 136);

            sequence.Append(rectTransform.DOSizeDelta(new Vector2(0, -80), duration).SetEase(ease));

            target.canvasGroup.alpha = 1;
            // Inserting at 0 runs the fade alongside the size tween instead of after it.
            sequence.Insert(0, target.canvasGroup.DOFade(0, duration).SetEase(Ease.OutQuad));

            sequence.onComplete += () =>
            {
                EndDebug();
                onEnd?.Invoke();
            };
        }

        private void Show()
        {
            StartDebug();
            
            var sequence = DOTween.Sequence();

            // Mirrors Hide: the bar always grows from -80 to 136 while alpha fades from 0 to 1.
            rectTransform.sizeDelta = new Vector2(0, -80);

            sequence.Append(rectTransform.DOSizeDelta(new Vector2(0, 136), duration).SetEase(ease));

            target.canvasGroup.alpha = 0;
            sequence.Insert(0, target.canvasGroup.DOFade(1, duration).SetEase(Ease.InQuad));

            sequence.onComplete += () =>
            {
                EndDebug();
                onEnd?.Invoke();
            };
        }
    }
}
