// Stand-in for UnityEngine.Events (Unity engine): UnityEvent with runtime listeners (not serialized, so Instantiate does not copy them).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract partial class UnityEventBase
    {
        [NonSerialized] List<Delegate> _calls = new List<Delegate>();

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
            foreach (UnityAction call in Calls()) call();
        }
    }

    [Serializable]
    public partial class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls()) call(arg0);
        }
    }
}
