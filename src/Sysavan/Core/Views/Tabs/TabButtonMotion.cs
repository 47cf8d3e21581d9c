/*
 * Base for tab selection animations; TabButton sets onEnd, which clears its inTransition, and
 * expects it to be invoked when the animation is done.
 */
using System;
using UnityEngine;

namespace Sysavan.Core.Views.Tabs
{
    public abstract class TabButtonMotion : ViewMotion<TabButton>
    {
        public Action onEnd;


        protected override Color32? debugColor => Color.yellow;


        public abstract void PlaySelectMotion(bool selected, bool skipTransition);
    }
}
