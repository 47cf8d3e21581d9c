/*
 * Animates a page switch through CanvasGroups on the two frames. The old frame fades out in a
 * tenth of duration. Then the new frame scales from 0.8 to 1 while fading in over duration, and
 * only after that does it block raycasts again and invoke onEnd. Both frames ignore input while
 * this runs.
 */
using DG.Tweening;
using UnityEngine;

namespace Sysavan.Core.Views.PageNavigations
{
    public class TweenPageNavigationMotion : PageNavigationMotion
    {
        public float duration = 0.2f;

        private CanvasGroup _newPageCanvasGroup;
        private CanvasGroup _oldPageCanvasGroup;

        /// <summary>
        /// Looked up once from the target's frame and cached; the old frame's group below works the
        /// same way.
        /// </summary>
        private CanvasGroup newPageCanvasGroup
        {
            get
            {
                if (!_newPageCanvasGroup)
                {
                    _newPageCanvasGroup = target.newPageFrame.GetComponent<CanvasGroup>();
                }

                return _newPageCanvasGroup;
            }
        }

        private CanvasGroup oldPageCanvasGroup
        {
            get
            {
                if (!_oldPageCanvasGroup)
                {
                    _oldPageCanvasGroup = target.oldPageFrame.GetComponent<CanvasGroup>();
                }

                return _oldPageCanvasGroup;
            }
        }



        public override void PlayNavigateMotion()
        {
            Navigate();
        }



        private void Navigate()
        {
            StartDebug();
            
            newPageCanvasGroup.alpha = 0;
            newPageCanvasGroup.blocksRaycasts = false;
            oldPageCanvasGroup.alpha = 1;
            oldPageCanvasGroup.blocksRaycasts = false;

            // With the default duration of 0.2, the fade-out takes 0.02 seconds and the fade-in
            // 0.2, about 0.22 seconds in all.
            oldPageCanvasGroup.DOFade(0, duration / 10f).onComplete += () =>
            {
                newPageCanvasGroup.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                newPageCanvasGroup.transform.DOScale(1.0f, duration);

                newPageCanvasGroup.DOFade(1, duration).onComplete += () =>
                {
                    newPageCanvasGroup.blocksRaycasts = true;
                    
                    onEnd?.Invoke();
                    
                    EndDebug();
                };
            };
        }
    }
}
