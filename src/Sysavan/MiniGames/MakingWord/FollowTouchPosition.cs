/*
 * Moves its own object to the mouse each frame and copies its anchored position into the last
 * point of MakingWord's line. The end of the line therefore trails the pointer while letters are
 * dragged.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace Sysavan.MiniGames.MakingWord
{
    public class FollowTouchPosition : MonoBehaviour
    {
        #region Fields
        public MakingWord MakingWord;

        public RectTransform RectTransform;

        private UILineRenderer lineRenderer;
        #endregion

        #region Event Functions

        void Start()
        {
            RectTransform = gameObject.GetComponent<RectTransform>();
            lineRenderer = MakingWord.LineRenderer;

        }
        
        void Update()
        {
            //Set Positon Last Point Of Line Renderer To Position Mouse
            if (lineRenderer.Points.Length >= 2)
            {
                // Only runs once the line holds a letter point plus the trailing point. An emptied
                // line leaves this object still.
                transform.position = Input.mousePosition;
                lineRenderer.Points[lineRenderer.Points.Length - 1] = RectTransform.anchoredPosition;
            }
        }
        #endregion
    }
}
