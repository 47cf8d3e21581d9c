/*
 * Moves its object to the mouse position on each physics step and writes its anchored position
 * into the second point of a line renderer. The line must therefore hold at least two points.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace Sysavan.MiniGames.MakingWord
{
    public class MousePositionW : MonoBehaviour
    {
        #region Fields
        public Canvas myCanvas;
        public UILineRenderer UILineRenderer;
        public RectTransform RectTransform;
        public List<RectTransform> Transforms;
        #endregion

        #region Event Functions

        void Start()
        {
            RectTransform = gameObject.GetComponent<RectTransform>();
        }

        void FixedUpdate()
        {
            transform.position = Input.mousePosition;
        
            UILineRenderer.Points[1] = RectTransform.anchoredPosition;

        }
        #endregion
    }
}
