/*
 * Drives a bottom navigation bar whose buttons act as a single-selection group. Initialize hooks
 * each button's click to Select, marks defaultSelection selected and the others deselected without
 * animation, then raises onSelect with initial set to true. Select changes the selection unless
 * the current button is still animating, and reports each change through onSelect. SetVisibility
 * turns off input, lets an optional BottomNavigationMotion on the same object animate the bar, and
 * ends in OnEndTransition (through the motion's onEnd, or directly when there is no motion), which
 * sets the final alpha and raycast blocking from isVisible.
 */
using System;
using Sysavan.Core.Views.BottomNavigations.Buttons;
using UnityEngine;

namespace Sysavan.Core.Views.BottomNavigations
{
    public class BottomNavigation : MonoBehaviour
    {
        public enum Button { Shop, Statistics, Home, Group, Settings }

        public bool autoInitialize = true;
        public CanvasGroup canvasGroup;
        public BottomNavigationButton[] buttons;
        public BottomNavigationButton defaultSelection;


        /// <summary>
        /// Raised with (initial, transitionSkipped): Initialize passes (true, true) and Select
        /// passes (false, skipTransition).
        /// </summary>
        public event Action<bool, bool> onSelect;

        
        public bool isVisible { get; private set; }
        public BottomNavigationMotion motion { get; private set; }
        public BottomNavigationButton selected { get; private set; }
        /// <summary>
        /// Gives -1 while selected is null or not one of buttons.
        /// </summary>
        public int selectedIndex => Array.IndexOf(buttons, selected);



        public void Initialize()
        {
            motion = GetComponent<BottomNavigationMotion>();
            
            if (motion)
            {
                motion.onEnd = OnEndTransition;
            }

            Array.ForEach(buttons, b =>
            {
                b.Initialize();
                b.onClick = () => { Select(b, false); };

                // Every pass assigns the same default, so the check below selects only the button
                // equal to defaultSelection and deselects the rest, all without transitions.
                selected = defaultSelection;

                if (b == selected)
                {
                    b.OnSelect(true);
                }
                else
                {
                    b.OnDeselect(true);
                }
            });

            OnSelect(true, true);
        }

        public void Select(BottomNavigationButton button, bool skipTransition)
        {
            // A click during the current button's transition is dropped, not queued.
            if (selected && selected.inTransition)
            {
                return;
            }

            if (selected == button)
            {
                return;
            }

            if (selected)
            {
                selected.OnDeselect(skipTransition);
            }

            selected = button;
            selected.OnSelect(skipTransition);

            OnSelect(false, skipTransition);
        }

        public void SetVisibility(bool value)
        {
            if (isVisible == value)
            {
                return;
            }

            // Input stays off for the whole motion and comes back in OnEndTransition only if the
            // bar ends up visible.
            canvasGroup.blocksRaycasts = false;

            isVisible = value;

            if (isVisible)
            {
                // Showing raises alpha first; hiding leaves alpha for the motion and
                // OnEndTransition to take down to 0.
                canvasGroup.alpha = 1;
            }

            if (motion)
            {
                motion.PlayVisibilityMotion();
            }
            else
            {
                // Without a motion the final alpha and raycast state apply within this call.
                OnEndTransition();
            }
        }

        private void Awake()
        {
            if (autoInitialize)
            {
                Initialize();
            }
        }

        private void OnEndTransition()
        {
            canvasGroup.alpha = isVisible ? 1 : 0;
            canvasGroup.blocksRaycasts = isVisible;
        }

        private void OnSelect(bool initial, bool transitionSkipped)
        {
            onSelect?.Invoke(initial, transitionSkipped);
        }
    }
}
