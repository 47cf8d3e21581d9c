/*
 * Base for motions that switch a navigation button between selected and deselected; each motion
 * must invoke onEnd when it finishes.
 */
using System;

using UnityEngine;

namespace Sysavan.Core.Views.BottomNavigations.Buttons
{
    public abstract class BottomNavigationButtonMotion : ViewMotion<BottomNavigationButton>
    {
        public Action onEnd;

        public abstract void PlaySelectMotion(bool selected, bool skipTransition);
        
        protected override Color32? debugColor => Color.yellow;
    }
}
