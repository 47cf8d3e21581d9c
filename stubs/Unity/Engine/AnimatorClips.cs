// Stand-in for UnityEngine (Unity engine): animation events of clips, played by an Animator when a bool parameter changes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed partial class AnimationEvent
    {
        public string functionName, stringParameter;
        public float time;
    }

    public sealed partial class AnimationClip
    {
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
        public void AddEvent(AnimationEvent evt) => events = events.Append(evt).ToArray();
    }

    public partial class RuntimeAnimatorController
    {
        // Stand-in only: the controller's transitions as its asset holds them: a bool parameter set to a value plays a clip.
        public List<(string parameter, bool value, AnimationClip clip)> transitions = new List<(string, bool, AnimationClip)>();
    }

    public partial class Animator
    {
        // A clip's events reach the object's behaviours at their times (scaled), as SendMessage would, while it stays active.
        void Transition(string parameter, bool value)
        {
            if (m_Controller == null) return;
            foreach (var (_, _, clip) in m_Controller.transitions.Where(t => t.parameter == parameter && t.value == value))
            foreach (var e in clip.events)
                At(Time.time + e.time, () =>
                {
                    if (this && isActiveAndEnabled) gameObject.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver);
                });
        }

        static void At(float due, System.Action action) =>
            EngineHost.PostToLoop(() => { if (Time.time >= due) action(); else At(due, action); });
    }

    public static partial class EngineHost
    {
        internal static void PostToLoop(System.Action action) => _posted.Enqueue((_ => action(), null));
    }
}
