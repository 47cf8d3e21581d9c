/*
 * Base for page switch animations; PageNavigation sets onEnd and expects it to be invoked when the
 * switch finishes.
 */
using System;
using UnityEngine;

namespace Sysavan.Core.Views.PageNavigations
{
    public abstract class PageNavigationMotion : ViewMotion<PageNavigation>
    {
        public Action onEnd;

        
        protected override Color32? debugColor => Color.magenta;


        public abstract void PlayNavigateMotion();
    }
}
