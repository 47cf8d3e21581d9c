/*
 * Spins the spinner clockwise at degreesPerSecond in scaled time, e.g. 360 at 60 FPS turns 6
 * degrees a frame; activated toggles the whole object.
 */
using UnityEngine;

namespace Sysavan.Core.Dialogs
{
    public class InfiniteProgressBar : MonoBehaviour
    {
        public RectTransform spinner;
        public float degreesPerSecond = 360;

        public bool activated
        {
            get => gameObject.activeSelf;
            set => gameObject.SetActive(value);
        }

        void Update()
        {
            spinner.localRotation *= Quaternion.Euler(0, 0, -degreesPerSecond * Time.deltaTime);
        }
    }
}
