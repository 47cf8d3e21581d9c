/*
 * Base for header animations: PlayVisibilityMotion follows the header's isVisible and calls onEnd
 * when done, so the header can settle its canvas group.
 */
using System;
using Sysavan.Core.Views;
using UnityEngine;

namespace Sysavan.Presentation.HomePage.Headers
{
    public abstract class HeaderMotion : ViewMotion<Header>
    {
        public Action onEnd;

        public abstract void PlayVisibilityMotion();

        protected override Color32? debugColor => (Color32) Color.red;
    }
}
