/*
 * Shows progress by scaling fill horizontally; amount clamps to 0..1, e.g. 1.5 becomes 1, and the
 * first set runs Initialize.
 */
using UnityEngine;

namespace Sysavan.Core.Dialogs
{
    public class ProgressBar : MonoBehaviour
    {
        public RectTransform fill;

        float _amount;

        public bool initialized { get; private set; }

        public float amount
        {
            get => _amount;
            set
            {
                if (!initialized)
                    Initialize();
                _amount = Mathf.Clamp01(value);
                fill.localScale = new Vector3(_amount, 1, 1);
            }
        }

        public void Initialize()
        {
            // Pivot x 0 makes the fill shrink toward its left edge instead of its center.
            fill.pivot = new Vector2(0, fill.pivot.y);
            initialized = true;
        }
    }
}
