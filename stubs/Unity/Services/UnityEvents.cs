// Stand-in for UnityEngine.Events (Unity engine): UnityEvent with runtime listeners (not serialized, so Instantiate does not copy them)
// and persistent listeners (serialized, as a scene or prefab file holds them: Instantiate copies them, pointed at the clone),
// which the editor's UnityEditor.Events.UnityEventTools adds.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract partial class UnityEventBase
    {
        [Serializable] class PersistentCall { public Object target; public string methodName; }

        [NonSerialized] List<Delegate> _calls = new List<Delegate>();
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void AddPersistentCall(Object target, string methodName) =>
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });

        protected void InvokePersistentCalls()
        {
            // Only a method with no parameters can be bound, since the delegate is a plain
            // UnityAction. Unity's persistent calls can also pass one stored argument.
            foreach (var call in m_PersistentCalls.ToArray())
                if (call.target) ((UnityAction) Delegate.CreateDelegate(typeof(UnityAction), call.target, call.methodName))();
        }

        protected void AddCall(Delegate call) => (_calls ??= new List<Delegate>()).Add(call);
        protected void RemoveCall(Delegate call) => _calls?.RemoveAll(c => c.Equals(call));
        protected Delegate[] Calls() => _calls == null ? Array.Empty<Delegate>() : _calls.ToArray();

        public void RemoveAllListeners() => _calls?.Clear();
    }

    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke()
        {
            InvokePersistentCalls();
            foreach (UnityAction call in Calls()) call();
        }
    }

    [Serializable]
    public partial class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        /// <summary>
        /// Only runtime listeners run here, and persistent ones are skipped. Unity's Invoke calls
        /// both.
        /// </summary>
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls()) call(arg0);
        }
    }
}

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEngine.Events.UnityEvent unityEvent, UnityEngine.Events.UnityAction call) =>
            unityEvent.AddPersistentCall((UnityEngine.Object) call.Target, call.Method.Name);
    }
}
