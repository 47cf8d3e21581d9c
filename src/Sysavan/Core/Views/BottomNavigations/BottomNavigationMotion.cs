/*
 * Base for animating the bar's visibility change; BottomNavigation sets onEnd and expects it to be
 * invoked when the animation ends.
 */
using System;
using UnityEngine;

namespace Sysavan.Core.Views.BottomNavigations
{
    public abstract class BottomNavigationMotion : ViewMotion<BottomNavigation>
    {
        public Action onEnd;


        protected override Color32? debugColor => Color.blue;
        
        
        
        public abstract void PlayVisibilityMotion();
    }
}
