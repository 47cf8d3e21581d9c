/*
 * Shows a category card, an optional row of result lights and a pulsing label, then waits for a
 * tap or a forced close before playing a one-second fade-and-shrink and reporting back. Show
 * stores the callback, fills the card and indicator, and opens the page. OnOpen starts the pulse
 * and sets Waiting. A click or ForceClose calls Hide, and the end of its fade sets None, closes
 * the page and invokes the callback with whether the close was forced.
 */
using System;
using Sysavan.Presentation.HomePage.Home.SelectGameCategory;
using Sysavan.Core;
using Sysavan.Domain.Enums;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Sysavan.Presentation.HomePage.Home.GetReady
{
    public class GetReadyUI : Page, IPointerClickHandler
    {
        #region Fields

        public CategoryCard categoryCard;
        public CanvasGroup foregroundCanvasGroup;
        public RectTransform getReadyLabel;
        public QuestionIndicator questionIndicator;

        public Ease ease = Ease.InOutBack;
        public GetReadyStatus getReadyStatus { get; private set; }

        private bool _forciblyClosed;
        private Action<bool> _onHide;
        private Tweener _showTweener;

        #endregion

        #region Methods

        public void ForceClose()
        {
            _forciblyClosed = true;
            Hide();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Taps count only while Waiting, so taps during the Closing animation cannot start
            // Hide again.
            if (getReadyStatus != GetReadyStatus.Waiting)
                return;

            Hide();
        }

        public void Show(IPage parent, Category category, bool[] previousResults, Action<bool> onHide)
        {
            _onHide = onHide;

            _forciblyClosed = false;
            categoryCard.Set(category);
            questionIndicator.gameObject.SetActive(true);
            // Set throws unless the indicator has at least one more light than previousResults has
            // entries.
            questionIndicator.Set(previousResults);
            Open(parent);
        }

        public void Show(IPage parent, Category category, int questionIndex, Action<bool> onHide)
        {
            _onHide = onHide;

            _forciblyClosed = false;
            categoryCard.Set(category);
            // This overload hides the indicator entirely, so no lights are set.
            questionIndicator.gameObject.SetActive(false);
            Open(parent);
        }

        private void Hide()
        {
            getReadyStatus = GetReadyStatus.Closing;
            _showTweener.Pause();

            // The fade and the scale both last one second, but only the fade's completion ends the
            // close.
            var fadeTweener = foregroundCanvasGroup.DOFade(0f, 1f);
            fadeTweener.SetEase(ease);
            fadeTweener.onComplete = () =>
            {
                // Rewinding restores the foreground's starting alpha before the page closes, so
                // the next Show starts visible.
                fadeTweener.Rewind(true);
                OnAnimationEvent_End();
            };

            var scaleTweener = foregroundCanvasGroup.transform.DOScale(0f, 1f);
            scaleTweener.SetEase(ease);
            scaleTweener.onComplete = () =>
            {
                // Scale is restored the same way, and this callback does not drive the close.
                scaleTweener.Rewind(true);
            };
        }

        #endregion

        #region Unity's methods

        private void OnAnimationEvent_End()
        {
            // CloseQuery defers to the base only when the status is None, so the reset comes
            // before Close.
            getReadyStatus = GetReadyStatus.None;
            Close();

            // Passes true after ForceClose and false after a tap.
            _onHide(_forciblyClosed);
        }

        #endregion

        #region Overrides

        public override void OnOpen(bool initial)
        {
            if (initial)
            {
                gameObject.SetActive(true);
                // The pulse is created once and then reused. Rewind in OnClose leaves it paused,
                // so later opens call Play.
                if (_showTweener == null)
                    _showTweener = getReadyLabel.DOScale(1.4f, .5f).SetLoops(-1, LoopType.Yoyo);
                else
                    _showTweener.Play();

                getReadyStatus = GetReadyStatus.Waiting;
                return;
            }
        }

        protected override void CloseQuery()
        {
            if (getReadyStatus != GetReadyStatus.None)
                return;

            base.CloseQuery();
        }

        protected override void OnClose()
        {
            // Returns the label to its starting scale, so the pulse restarts from the same size.
            _showTweener.Rewind(true);
            gameObject.SetActive(false);
            base.OnClose();
        }

        #endregion
    }
}
