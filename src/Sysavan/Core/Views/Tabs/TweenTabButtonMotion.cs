/*
 * Animates a tab between its normal and pressed images with DOTween. PlaySelectMotion takes one of
 * four paths from selected and skipTransition. The immediate paths set image visibility and alpha
 * at once, and the animated paths tween the pressed image. Every path invokes onEnd, which lets
 * the TabButton accept a new selection.
 */
using DG.Tweening;
using UnityEngine;

namespace Sysavan.Core.Views.Tabs
{
    public class TweenTabButtonMotion : TabButtonMotion
    {
        public float duration = 0.25f;


        public override void PlaySelectMotion(bool selected, bool skipTransition)
        {
            // The four checks cover every combination of the two flags, so exactly one path runs.
            if (selected && skipTransition)
            {
                SelectImmediately();
                return;
            }

            if (selected && !skipTransition)
            {
                Select();
                return;
            }

            if (!selected && skipTransition)
            {
                DeselectImmediately();
                return;
            }

            if (!selected && !skipTransition)
            {
                Deselect();
                return;
            }
        }


        private void Deselect()
        {
            StartDebug();
            
            target.normalImage.gameObject.SetActive(true);

            // normalImage is shown first so it is visible while the pressed image fades out;
            // pressedImage is hidden only when the fade ends.
            target.pressedImage.DOFade(0, duration).onComplete += () =>
            {
                target.pressedImage.gameObject.SetActive(false);
                EndDebug();
                onEnd?.Invoke();
            };
        }

        private void DeselectImmediately()
        {
            StartDebug();
            
            target.normalImage.gameObject.SetActive(true);
            target.pressedImage.gameObject.SetActive(false);
            onEnd?.Invoke();
            
            EndDebug();
        }

        private void Select()
        {
            StartDebug();
            
            target.pressedImage.gameObject.SetActive(true);
            target.pressedImage.transform.localScale = Vector3.one;

            var sequence = DOTween.Sequence();
            // With the default 0.25, partialDuration is about 0.0167 seconds: a quick grow to
            // 1.05, then about 0.233 seconds easing back to scale 1 with OutBack.
            var partialDuration = duration / 15;

            sequence.Append(target.pressedImage.transform.DOScale(Vector3.one * 1.05f, partialDuration));
            sequence.Append(target.pressedImage.transform.DOScale(Vector3.one, duration - partialDuration).SetEase(Ease.OutBack));

            var color = target.pressedImage.color;
            color.a = 0;
            target.pressedImage.color = color;
            // Alpha is set to 0 first so the fade always starts transparent; inserting at 0 runs
            // it alongside the grow step.
            sequence.Insert(0, target.pressedImage.DOFade(1, partialDuration));

            sequence.onComplete += () =>
            {
                // normalImage stays active until the whole sequence has finished.
                target.normalImage.gameObject.SetActive(false);
                EndDebug();
                onEnd?.Invoke();
            };
        }

        private void SelectImmediately()
        {
            StartDebug();
            
            target.normalImage.gameObject.SetActive(false);
            target.pressedImage.gameObject.SetActive(true);
            target.pressedImage.transform.localScale = Vector3.one;

            // Sets full alpha, since a previous Deselect fade may have left it at 0.
            var color = target.pressedImage.color;
            color.a = 1;
            target.pressedImage.color = color;

            EndDebug();
            onEnd?.Invoke();
        }
    }
}
