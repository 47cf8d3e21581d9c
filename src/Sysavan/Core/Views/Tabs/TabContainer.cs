/*
 * Keeps one selected TabButton among buttons. Initialize hooks each button's click to Select,
 * selects defaultSelection and deselects the rest without animation, raises onSelect(true, true)
 * and sets initialized. Select ignores a request while the current tab is animating or already
 * chosen. Otherwise it deselects the old tab, selects the new one and raises onSelect(false,
 * skipTransition).
 */
using System;
using UnityEngine;

namespace Sysavan.Core.Views.Tabs
{
    public class TabContainer : MonoBehaviour
    {
        public bool autoInitialize = true;
        public TabButton[] buttons;
        public TabButton defaultSelection;


        public event Action<bool, bool> onSelect;

        
        public bool initialized { get; private set; }
        public TabButton selected { get; private set; }
        public int selectedIndex => Array.IndexOf(buttons, selected);



        public void Initialize()
        {
            Array.ForEach(buttons, b =>
            {
                b.Initialize();
                b.onClick = () => { Select(b, false); };

                // Every pass assigns the same value, so only the button equal to defaultSelection
                // is selected.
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
            initialized = true;
        }

        public void Select(int index, bool skipTransition)
        {
            // index has to be within buttons, or the array access throws.
            Select(buttons[index], skipTransition);
        }

        public void Select(TabButton button, bool skipTransition)
        {
            // A selection asked for while the current tab's select motion runs is dropped.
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


        private void Awake()
        {
            if (autoInitialize)
            {
                Initialize();
            }
        }

        private void OnSelect(bool initial, bool transitionSkipped)
        {
            onSelect?.Invoke(initial, transitionSkipped);
        }
    }
}
