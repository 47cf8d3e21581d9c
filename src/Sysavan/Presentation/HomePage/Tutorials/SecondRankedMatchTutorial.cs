/*
 * Runs a two-step tutorial over the game-type selection page: first the energies header is
 * highlighted with a textbox, then the ranked match button is highlighted with a pointer, its own
 * textbox and a looping icon-scale animation. Awake wires the handlers once. OnDimOpen shows the
 * first textbox and waits for a click on the dim. That click closes the textbox, whose onClose
 * handler moves to the second step. A click on the ranked match button completes the tutorial.
 * OnComplete hides everything and stops the icon coroutine before handing over to the base class.
 */
using UnityEngine;

using Sysavan.Core.Tutorials;
using Sysavan.Presentation.HomePage.Home.SelectGameType;
using Sysavan.Presentation.HomePage.Headers;

namespace Sysavan.Presentation.HomePage.Tutorials
{
    public sealed class SecondRankedMatchTutorial : StandardTutorial
    {
        [Header("Energies Header Button")]
        public HeaderButton energiesHeaderButton;
        public TutorialTextbox energiesHeaderTextbox;
        public Vector2 energiesHeaderTextboxPivot = new Vector2(0.5f, 0.1f);

        [Header("Ranked Match Button")]
        public RankedMatchButton rankedMatchButton;
        public RectTransform rankedMatchButtonIcon;
        public AnimationCurve rankedMatchButtonIconAnimation;
        public TutorialTextbox rankedMatchTextbox;
        public Vector2 rankedMatchTextboxPivot = new Vector2(0.5f, 0.1f);

        [Header("Pointer")]
        public RectTransform pointer;
        public Vector2 pointerPivot = new Vector2(0.5f, 0.1f);

        private System.Collections.IEnumerator _animateButtonIcon;

        // PUBLIC METHODS

        public override void OnComplete()
        {
            HidePointer();
            HideAllTextboxes();

            // The coroutine exists only after GoToNextPhase, so completing during the first step
            // skips the stop.
            if (_animateButtonIcon != null)
            {
                StopCoroutine(_animateButtonIcon);
                _animateButtonIcon = null;
            }

            base.OnComplete();
        }

        public override void OnRun()
        {
            // Only the energies header is listed at start; the ranked match button is added to the
            // dim later, in GoToNextPhase.
            transparentTargets = new GameObject[] { energiesHeaderButton.gameObject };

            base.OnRun();

            // Disabling the header canvas's GraphicRaycaster stops the header from receiving
            // pointer events while it shows through the dim. OnDimOpen repeats this step.
            energiesHeaderButton.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = false;

            // Pointer and textboxes start hidden; OnDimOpen shows the first textbox afterwards.
            if (dim.enabled)
            {
                HidePointer();
                HideAllTextboxes();
            }
        }

        // PROTECTED METHODS

        protected override void OnDimOpen()
        {
            base.OnDimOpen();

            energiesHeaderButton.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = false;

            ShowTextbox(energiesHeaderTextbox, energiesHeaderButton.GetComponent<RectTransform>(), energiesHeaderTextboxPivot);

            dim.onClick += OnDimClick;
        }

        // PRIVATE METHODS

        System.Collections.IEnumerator AnimateButtonIcon()
        {
            var startTime = Time.time;

            while (true)
            {
                // The icon scale follows the curve over elapsed seconds; if the curve gives 1.2 at
                // 0.5 s, the scale is (1.2, 1.2, 1.2). The loop never ends on its own and runs
                // until OnComplete stops it.
                rankedMatchButtonIcon.localScale = Vector3.one * rankedMatchButtonIconAnimation.Evaluate(Time.time - startTime);

                yield return null;
            }
        }

        void Awake()
        {
            // Closing the energies textbox is the only way to reach GoToNextPhase.
            energiesHeaderTextbox.closeOnClick = true;
            energiesHeaderTextbox.onClose += GoToNextPhase;

            rankedMatchButton.button.onClick.AddListener(OnRankedMatchButtonClick);
        }

        void GoToNextPhase()
        {
            dim.AddTransparentObject(rankedMatchButton.gameObject);

            StartCoroutine(ShowButtonTextBoxAtEndOfFrame());
            
            TransformToLocalSpace(rankedMatchButton.GetComponent<RectTransform>(), pointer.gameObject, pointerPivot);

            pointer.gameObject.SetActive(true);

            // The enumerator is kept so that OnComplete can stop this exact coroutine.
            StartCoroutine(_animateButtonIcon = AnimateButtonIcon());
        }

        void HideAllTextboxes()
        {
            energiesHeaderTextbox.gameObject.SetActive(false);
            rankedMatchTextbox.gameObject.SetActive(false);
        }

        void HidePointer()
        {
            // Unity's overloaded bool check also treats a destroyed pointer as missing.
            if (!pointer)
                return;

            pointer.gameObject.SetActive(false);
        }

        void OnDimClick()
        {
            dim.onClick -= OnDimClick;

            energiesHeaderTextbox.Close();
        }

        void OnRankedMatchButtonClick()
        {
            rankedMatchButton.button.onClick.RemoveListener(OnRankedMatchButtonClick);

            Complete();
        }

        System.Collections.IEnumerator ShowButtonTextBoxAtEndOfFrame()
        {
            // Positioning waits until the end of the frame, after this frame's rendering has
            // finished.
            yield return new WaitForEndOfFrame();

            ShowTextbox(rankedMatchTextbox, rankedMatchButton.GetComponent<RectTransform>(), rankedMatchTextboxPivot);
        }

        void ShowTextbox(TutorialTextbox textbox, RectTransform textboxTarget, Vector2 textboxPivot)
        {
            if (!textbox)
                return;

            // Without a target, the textbox is shown wherever it already sits.
            if (textboxTarget)
                TransformToLocalSpace(textboxTarget, textbox.gameObject, textboxPivot);

            textbox.gameObject.SetActive(true);
        }
    }
}
