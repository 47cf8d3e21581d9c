/*
 * Runs a two-step tutorial over the home game menu. When the dim opens, the coins header button is
 * highlighted with a textbox and its raycaster disabled. Clicking the dim closes that textbox, and
 * closing it starts the second step: the change-display-name button gets a textbox and a pointer.
 * Clicking that button completes the tutorial, which hides the pointer and both textboxes.
 */
using System.Collections;
using Sysavan.Core.Tutorials;
using Sysavan.Presentation.HomePage.Headers;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Tutorials {
    public class GeneralGameMenuUITutorial : StandardTutorial {
        // Inspector Atributes
        [Header("Coins Header Button")]
        public HeaderButton coinsHeaderButton;
        public TutorialTextbox coinsHeaderTextbox;
        public Vector2 coinsHeaderTextboxPivot = new Vector2(0.5f, 0.1f);

        [Header("ChangeDisplayName Button")]
        public Button changeDisplayNameButton;
        public TutorialTextbox changeDisplayNameTextbox;
        public Vector2 changeDisplayNameTextboxPivot = new Vector2(0.5f, 0.1f);
        [Header("Pointer")]
        public RectTransform pointer;
        public Vector2 pointerPivot = new Vector2(0.5f, 0.1f);

        // Public Methods
        public override void OnComplete() {
            HidePointer();
            HideAllTextboxes();
            base.OnComplete();
        }

        public override void OnRun() {
            transparentTargets = new GameObject[] {
                coinsHeaderButton.gameObject
            };
            base.OnRun();
            // Turning off the coins button's GraphicRaycaster keeps its canvas from receiving
            // pointer events while it shows through the dim; OnDimOpen turns it off again.
            coinsHeaderButton.GetComponent<GraphicRaycaster>().enabled = false;

            // If the dim is already enabled after base.OnRun, the pointer and both textboxes start
            // hidden.
            if (dim.enabled) {
                HidePointer();
                HideAllTextboxes();
            }
        }

        // Protected Methods
        protected override void OnDimOpen() {
            base.OnDimOpen();
            coinsHeaderButton.GetComponent<GraphicRaycaster>().enabled = false;
            ShowTextbox(coinsHeaderTextbox, coinsHeaderButton.GetComponent<RectTransform>(), coinsHeaderTextboxPivot);
            dim.onClick += OnDimClick;
        }

        // Unity Methods
        void Awake() {
            coinsHeaderTextbox.closeOnClick = true;
            // Because of closeOnClick and this hook, step two starts whenever the coins textbox
            // closes, whether from its own click or from OnDimClick.
            coinsHeaderTextbox.onClose += RunChangeDisplayNameSegment;
            changeDisplayNameButton.onClick.AddListener(() => {
                OnTargetButtonClick(changeDisplayNameButton);
            });
        }

        // Non-Public Methods
        void HideAllTextboxes() {
            coinsHeaderTextbox.gameObject.SetActive(false);
            changeDisplayNameTextbox.gameObject.SetActive(false);
        }

        void HidePointer() {
            if (!pointer) {
                return;
            }

            pointer.gameObject.SetActive(false);
        }

        void OnDimClick() {
            // The handler removes itself first, so later dim clicks no longer close the coins
            // textbox.
            dim.onClick -= OnDimClick;
            coinsHeaderTextbox.Close();
        }

        void OnTargetButtonClick(Button button) {
            Complete();
        }

        void RunChangeDisplayNameSegment() {
            dim.AddTransparentObject(changeDisplayNameButton.gameObject);
            // The pointer is placed and shown at once, while the textbox is placed only at the end
            // of the frame.
            StartCoroutine(ShowButtonTextBoxAtEndOfFrame());
            TransformToLocalSpace(changeDisplayNameButton.GetComponent<RectTransform>(), pointer.gameObject, pointerPivot);
            pointer.gameObject.SetActive(true);
        }

        IEnumerator ShowButtonTextBoxAtEndOfFrame() {
            yield return new WaitForEndOfFrame();
            ShowTextbox(changeDisplayNameTextbox, changeDisplayNameButton.GetComponent<RectTransform>(), changeDisplayNameTextboxPivot);
        }

        /// <summary>
        /// Does nothing when the textbox is missing. A missing target still shows the textbox, just
        /// without moving it.
        /// </summary>
        void ShowTextbox(TutorialTextbox textbox, RectTransform textboxTarget, Vector2 textboxPivot) {
            if (!textbox) {
                return;
            }

            if (textboxTarget) {
                TransformToLocalSpace(textboxTarget, textbox.gameObject, textboxPivot);
            }

            textbox.gameObject.SetActive(true);
        }
    }
}
