/*
 * Adds an optional screen dim to a tutorial. Running opens the dim with the current transparent
 * targets, completion is allowed only once the dim is fully dimmed, and completing closes it.
 * Subclasses react through OnDimOpen and OnDimClose, and use TransformToLocalSpace to place UI
 * over a target rectangle.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Core.Tutorials
{
    public abstract class StandardTutorial : Tutorial
    {
        public TutorialDim dim;

        public GameObject[] transparentTargets;

        public void ChangeTransparentTargets(params GameObject[] newTargets)
        {
            transparentTargets = newTargets;
            dim.ChangeTransparentObjects(newTargets);
        }

        public override void OnComplete()
        {
            if (dim.enabled)
            {
                dim.Close();
            }

            base.OnComplete();
        }

        public override void OnRun()
        {
            base.OnRun();

            if (dim.enabled)
            {
                dim.SetTransparentObjects(transparentTargets);
                dim.Open(this, OnDimOpen, OnDimClose);
            }
        }

        public override bool QueryComplete()
        {
            if (dim.enabled)
            {
                return dim.status == DimStatus.Dimmed && base.QueryComplete();
            }

            return base.QueryComplete();
        }

        #region Protected

        protected virtual void OnDimClose()
        {
        }

        protected virtual void OnDimOpen()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected void TransformToLocalSpace(RectTransform targetTransform, GameObject localObject,
            Vector2 pivot)
        {
            localObject.transform.localPosition =
                TransformToLocalSpace(targetTransform, localObject.transform, pivot);
        }

        protected Vector2 TransformToLocalSpace(RectTransform targetTransform, Transform localTransform,
            Vector2 pivot)
        {
            var wc = new Vector3[4];
            targetTransform.GetWorldCorners(wc);
            // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right, so the
            // pivot scales width and height from the bottom-left corner: corners spanning x 100 to
            // 300 and y 50 to 150 with pivot (0.5, 0.1) give (200, 60).
            var x = (wc[3].x - wc[0].x) * pivot.x + wc[0].x;
            var y = (wc[1].y - wc[0].y) * pivot.y + wc[0].y;

            // Converted into the parent's space so the result can be assigned to localPosition.
            return localTransform.parent.InverseTransformPoint(x, y, 0);
        }

        #endregion
    }
}
