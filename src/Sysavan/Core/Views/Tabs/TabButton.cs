/*
 * Holds one tab's visual state. Initialize hooks the UI Button so it raises onClick, and picks up
 * an optional TabButtonMotion whose onEnd clears inTransition. OnSelect and OnDeselect record
 * selected, then either ask the motion to animate or swap normalImage and pressedImage directly.
 * OnEnable replays the current state without a transition when the tab is enabled again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Core.Views.Tabs
{
    public class TabButton : MonoBehaviour
    {
        public Button button;
        public Image normalImage;
        public Image pressedImage;
        public Action onClick;

        
        public bool inTransition { get; private set; }
        public TabButtonMotion motion { get; private set; }
        public bool selected { get; private set; }


        public void Initialize()
        {
            button.onClick.AddListener(OnClick);

            motion = GetComponent<TabButtonMotion>();

            if (motion)
            {
                motion.onEnd = OnEndTransition;
            }
        }

        public void OnDeselect(bool skipTransition)
        {
            selected = false;

            if (motion)
            {
                motion.PlaySelectMotion(false, skipTransition);
            }
            else
            {
                normalImage.gameObject.SetActive(true);
                pressedImage.gameObject.SetActive(false);
            }
        }

        public void OnEndTransition()
        {
            inTransition = false;
        }

        public void OnSelect(bool skipTransition)
        {
            // selected is set even when an earlier motion is still running; in that case no new
            // motion starts.
            selected = true;

            if (inTransition)
            {
                return;
            }

            if (motion)
            {
                // Only selecting sets inTransition, so TabContainer's guard waits only on a
                // running select motion.
                inTransition = true;
                motion.PlaySelectMotion(true, skipTransition);
            }
            else
            {
                normalImage.gameObject.SetActive(false);
                pressedImage.gameObject.SetActive(true);
            }
        }


        private void OnClick()
        {
            onClick?.Invoke();
        }

        private void OnEnable()
        {
            // motion is null until Initialize runs, so an enable before that changes nothing.
            if (motion)
            {
                motion.PlaySelectMotion(selected, true);
            }
        }    
    }
}
