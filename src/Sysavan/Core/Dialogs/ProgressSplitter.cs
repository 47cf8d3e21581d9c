/*
 * Combines weighted segments into one 0..1 value, reported through onProgress after each change.
 * E.g. weights 1 and 3 at progress 1 and 0.5 give (1 + 1.5) / 4 = 0.625.
 */
using System;
using UnityEngine;

namespace Sysavan.Core.Dialogs
{
    public class ProgressSplitter : MonoBehaviour
    {
        public Segment[] segments;

        public Action<float> onProgress;

        public void NextStep(int segment)
        {
            var s = segments[segment];
            // Steps stop at steps, and a segment with zero steps counts as complete.
            s.step = Math.Min(s.step + 1, s.steps);
            s.progress = s.steps > 0 ? (float)s.step / s.steps : 1;
            Report();
        }

        public void SetProgressManually(int segment, float progress)
        {
            // Sets progress without touching step; the next NextStep recomputes progress from
            // step.
            segments[segment].progress = Mathf.Clamp01(progress);
            Report();
        }

        void Report()
        {
            float total = 0, done = 0;
            foreach (var s in segments)
            {
                total += s.weight;
                done += s.weight * s.progress;
            }
            onProgress?.Invoke(total > 0 ? done / total : 0);
        }

        [Serializable]
        public class Segment
        {
            public float weight = 1;
            public int steps = 1;
            [NonSerialized] public int step;
            [NonSerialized] public float progress;

            /// <summary>
            /// Does not report; call NextStep or SetProgressManually to publish the new total.
            /// </summary>
            public void Reset()
            {
                step = 0;
                progress = 0;
            }
        }
    }
}
