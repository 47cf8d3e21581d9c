/*
 * Shows a smoothed frame rate: each frame moves the estimate 10% toward 1/unscaledDeltaTime,
 * skipping zero-length frames; sizeScale is only printed.
 */
using UnityEngine;

namespace Sysavan.Core.Applications
{
    public class FPSCounter : MonoBehaviour
    {
        public float sizeScale = 1;

        float _fps;

        void Update()
        {
            if (Time.unscaledDeltaTime > 0)
                _fps = Mathf.Lerp(_fps, 1 / Time.unscaledDeltaTime, 0.1f);
        }

        void OnGUI()
        {
            GUILayout.Box($"{_fps:0} FPS (x{sizeScale})");
        }
    }
}
