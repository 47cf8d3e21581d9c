/*
 * Extends the dimmed tutorial with target buttons that complete it when clicked, plus a pointer
 * and a textbox placed over chosen rectangles. When the dim is enabled, running hides the pointer
 * and textbox, and only after the fade finishes does OnDimOpen hook the buttons and show both at
 * their targets. Without the dim, the buttons are hooked at once. Completion hides both and,
 * through the base chain, deactivates the GameObject, which triggers OnDisable and detaches the
 * button listeners.
 */
using System.Linq;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Core.Tutorials
{
    public class SimpleTutorial : StandardTutorial
    {
        public UnityEngine.UI.Button[] targetButtons;

        [Header("Pointer")] public RectTransform pointer;

        public RectTransform pointerTarget;

        /// <summary>
        /// Fraction of the target's width and height where the pointer lands: (0.5, 0.1) is centred
        /// horizontally and ten percent up from the bottom edge.
        /// </summary>
        public Vector2 pointerPivot = new Vector2(0.5F, 0.1F);

        [Header("Textbox")] public TutorialTextbox textbox;

        public RectTransform textboxTarget;

        public Vector2 textboxPivot = new Vector2(0.5F, 0.1F);


        #region Unity

        public override void OnComplete()
        {
            HidePointer();
            HideTextbox();

            base.OnComplete();
        }

        public override void OnRun()
        {
            base.OnRun();

            // dim.enabled is the dim's own flag, not a component state; when it is set, base.OnRun
            // has already started the fade-in.
            if (dim.enabled)
            {
                HidePointer();
                HideTextbox();
            }
            else
            {
                SetTargetButtonListeners();
            }
        }

        protected override void OnDisable()
        {
            targetButtons.ToList().ForEach((b =>
            {
                b.onClick.RemoveListener(OnTargetButtonClick);
            }));

            base.OnDisable();
        }

        #endregion


        #region Protected

        protected virtual void HidePointer()
        {
            if (!pointer) return;
            pointer.gameObject.SetActive(false);
        }

        protected virtual void HideTextbox()
        {
            if (!textbox) return;
            textbox.gameObject.SetActive(false);
        }

        protected override void OnDimOpen()
        {
            base.OnDimOpen();

            SetTargetButtonListeners();

            ShowPointer();

            ShowTextbox();
        }

        public void ChangeTargetButtons(params UnityEngine.UI.Button[] newTargets)
        {
            this.targetButtons = newTargets;
            SetTargetButtonListeners();
        }

        protected void SetTargetButtonListeners()
        {
            // Removing before adding keeps one listener per button even though this runs from
            // OnRun, OnDimOpen and ChangeTargetButtons.
            targetButtons.ToList().ForEach((b =>
            {
                b.onClick.RemoveListener(OnTargetButtonClick);
                b.onClick.AddListener(OnTargetButtonClick);
            }));
        }
        
        protected void OnTargetButtonClick()
        {
            // Goes through Complete, so a click during the dim fade-in is ignored because
            // QueryComplete waits for the Dimmed status.
            Complete();
        }

        protected virtual void ShowPointer()
        {
            if (!pointer) return;

            if (pointerTarget)
            {
                TransformToLocalSpace(pointerTarget, pointer.gameObject, pointerPivot);
            }

            pointer.gameObject.SetActive(true);
        }

        public void ChangePointerTarget(RectTransform newTarget)
        {
            this.pointerTarget = newTarget;

            // Before the dim opens, or after it closes, the new target is only stored, and
            // ShowPointer uses it later.
            if (!dim.enabled) return;
            if (dim.status == DimStatus.None) return;

            if (pointerTarget)
            {
                TransformToLocalSpace(pointerTarget, pointer.gameObject, pointerPivot);
            }
        }

        public void ChangeTextboxTarget(RectTransform newTarget)
        {
            this.textboxTarget = newTarget;

            if (!dim.enabled) return;
            if (dim.status == DimStatus.None) return;

            if (textboxTarget)
            {
                TransformToLocalSpace(textboxTarget, textbox.gameObject, textboxPivot);
            }
        }

        protected virtual void ShowTextbox()
        {
            if (!textbox) return;

            if (textboxTarget)
            {
                TransformToLocalSpace(textboxTarget, textbox.gameObject, textboxPivot);
            }

            textbox.gameObject.SetActive(true);
        }

        #endregion
    }
}
