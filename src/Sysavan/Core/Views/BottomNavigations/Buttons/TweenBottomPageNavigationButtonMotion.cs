/*
 * Animates a navigation button's icon and label with DOTween between two resting states. Selected
 * puts the icon at y 25 with full alpha and shows the label at y -6 with full alpha; deselected
 * puts the icon at y 0 with alpha 0.5 and hides the label at y 50.9 with alpha 0. Animated
 * variants snap to the opposite resting state, then tween position and fade in parallel over
 * duration, while immediate variants set the end state directly. Each variant calls onEnd, which
 * the button relies on to clear its transition flag.
 */
using DG.Tweening;

using UnityEngine;

namespace Sysavan.Core.Views.BottomNavigations.Buttons
{
    public class TweenBottomPageNavigationButtonMotion : BottomNavigationButtonMotion
    {
        /// <summary>
        /// Ease applied only to the icon's rise when selecting.
        /// </summary>
        public AnimationCurve iconAnchorCurve;

        /// <summary>
        /// Length in seconds of every tween in the select and deselect sequences.
        /// </summary>
        public float duration = 0.25F;

        /// <summary>
        /// Looked up from the target's icon on first use and cached afterwards.
        /// </summary>
        private RectTransform targetIconRectTransform
        {
            get
            {
                if (!_targetIconRectTransform)
                {
                    _targetIconRectTransform = target.icon.GetComponent<RectTransform>();
                }

                return _targetIconRectTransform;
            }
        }

        private RectTransform _targetIconRectTransform;

        private RectTransform targetTextRectTransform
        {
            get
            {
                if (!_targetTextRectTransform)
                {
                    _targetTextRectTransform = target.text.GetComponent<RectTransform>();
                }

                return _targetTextRectTransform;
            }
        }

        private RectTransform _targetTextRectTransform;


        public override void PlaySelectMotion(bool selected, bool skipTransition)
        {
            // Exactly one of the four flag combinations matches, so every call ends in one branch.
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

            var sequence = DOTween.Sequence();

            // Snaps to the selected position first, so the tween always starts from y 25 whatever
            // the icon showed before.
            targetIconRectTransform.anchoredPosition = new Vector3(0, 25, 0);
            sequence.Append(
                targetIconRectTransform.DOAnchorPos(new Vector2(0, 0), duration
                )
            );


            {
                var iconColor = target.icon.color;
                iconColor.a = 1;
                target.icon.color = iconColor;
                // Insert at time 0 runs the fade alongside the appended move rather than after it.
                sequence.Insert(0, target.icon.DOFade(0.5F, duration));
            }

            {
                var textColor = target.text.color;
                textColor.a = 1;
                target.text.color = textColor;
                sequence.Insert(0, target.text.DOFade(0, duration));
            }

            targetTextRectTransform.anchoredPosition = new Vector3(0, -6, 0);
            // Activated so the label can be seen fading and rising to y 50.9; the completion
            // callback hides it again.
            targetTextRectTransform.gameObject.SetActive(true);
            sequence.Insert(0,
                targetTextRectTransform.DOAnchorPos(new Vector2(0, 50.9F), duration
                )
            );

            sequence.onComplete = () =>
            {
                // The label ends inactive, matching DeselectImmediately.
                targetTextRectTransform.gameObject.SetActive(false);
                EndDebug();

                onEnd?.Invoke();
            };
        }

        private void DeselectImmediately()
        {
            StartDebug();

            targetIconRectTransform.anchoredPosition = new Vector3(0, 0, 0);
            {
                var iconColor = target.icon.color;
                iconColor.a = 0.5F;
                target.icon.color = iconColor;
            }
            {
                var textColor = target.text.color;
                textColor.a = 0;
                target.text.color = textColor;
            }
            targetTextRectTransform.gameObject.SetActive(false);
            // Parked at the position the select tween starts from.
            targetTextRectTransform.anchoredPosition = new Vector3(0, 50.9F, 0);

            onEnd?.Invoke();
            EndDebug();
        }

        private void Select()
        {
            StartDebug();

            var sequence = DOTween.Sequence();

            targetIconRectTransform.anchoredPosition = new Vector3(0, 0, 0);
            sequence.Append(targetIconRectTransform
                .DOAnchorPos(new Vector2(0, 25), duration)
                .SetEase(iconAnchorCurve)
            );

            {
                var iconColor = target.icon.color;
                iconColor.a = 0.5F;
                target.icon.color = iconColor;
                sequence.Insert(0, target.icon.DOFade(1, duration));
            }

            {
                var textColor = target.text.color;
                textColor.a = 0;
                target.text.color = textColor;
                sequence.Insert(0, target.text.DOFade(1, duration));
            }

            // Starts above and slides down to y -6 with OutSine while fading in from alpha 0.
            targetTextRectTransform.anchoredPosition = new Vector3(0, 50.9F, 0);
            targetTextRectTransform.gameObject.SetActive(true);
            sequence.Insert(0, targetTextRectTransform
                .DOAnchorPos(new Vector2(0, -6), duration)
                .SetEase(Ease.OutSine)
            );

            sequence.onComplete = () =>
            {
                EndDebug();

                onEnd?.Invoke();
            };
        }

        private void SelectImmediately()
        {
            StartDebug();

            targetIconRectTransform.anchoredPosition = new Vector3(0, 25, 0);

            {
                var iconColor = target.icon.color;
                iconColor.a = 1;
                target.icon.color = iconColor;
            }
            {
                var textColor = target.text.color;
                textColor.a = 1;
                target.text.color = textColor;
            }
            targetTextRectTransform.anchoredPosition = new Vector3(0, -6, 0);
            targetTextRectTransform.gameObject.SetActive(true);

            EndDebug();

            // onEnd fires synchronously here, so a button calling OnSelect sees its transition
            // finish before the call returns.
            onEnd?.Invoke();
        }
    }
}
