/*
 * Wraps a UI Button for the bottom navigation. Initialize must be called once to hook the click to
 * onClick and to find an optional motion component. OnSelect plays the selected motion and blocks
 * further selects until the motion reports its end, while OnDeselect plays at once with no such
 * guard.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
namespace Sysavan.Core.Views.BottomNavigations.Buttons
{
    public class BottomNavigationButton : MonoBehaviour
    {
        public Image icon;
        public Action onClick;
        public TextMeshProUGUI text;
        public Counter unreadCounter;
        
        private Button _button;
        
        
        public bool inTransition { get; private set; }
        
        
        public BottomNavigationButtonMotion motion { get; private set; }


        #region Unity

        public void Initialize()
        {
            _button = GetComponent<Button>();
            // Each call adds another listener, so repeated Initialize calls fire onClick more than
            // once per click.
            _button.onClick.AddListener(OnClick);

            motion = GetComponent<BottomNavigationButtonMotion>();
            if (motion)
            {
                motion.onEnd = OnEndTransition;
            }
        }

        #endregion


        #region Public

        public void OnDeselect(bool skipTransition)
        {
            if (motion)
            {
                motion.PlaySelectMotion(false, skipTransition);
            }
        }

        public void OnSelect(bool skipTransition)
        {
            if (inTransition)
            {
                return;
            }

            if (motion)
            {
                // Set before playing because an immediate motion calls onEnd inside
                // PlaySelectMotion, which clears the flag again right away.
                inTransition = true;
                motion.PlaySelectMotion(true, skipTransition);
            }
        }

        #endregion


        #region Callbacks

        private void OnClick()
        {
            onClick?.Invoke();
        }

        private void OnEndTransition()
        {
            inTransition = false;
        }

        #endregion
    }
}
