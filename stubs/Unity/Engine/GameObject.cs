// Stand-in for UnityEngine (Unity engine): the GameObject/Component model.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true, _asset, _dontDestroy, _deserialized;
        RectTransform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            _name = name ?? "";
            // Every GameObject here gets a RectTransform as its transform, unlike Unity, where an
            // ordinary GameObject has a plain Transform until a RectTransform is added.
            _transform = new RectTransform();
            _transform._gameObject = this;
            _components.Add(_transform);
            EngineHost.Register(this);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !_destroyed && !isAsset && ActiveChain();
        internal bool ActiveChain() => _activeSelf && (_transform._parent == null || _transform._parent.gameObject.ActiveChain());
        internal bool isAsset => _transform.root.gameObject._asset;

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed) return;
            var was = activeInHierarchy;
            _activeSelf = value;
            EngineHost.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return _transform;
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (t != null && !typeof(Transform).IsAssignableFrom(t) && GetComponent(t) == null) AddComponent(t);
            // No DisallowMultipleComponent check is made, so a second component of such a type is
            // added anyway, unlike Unity, which refuses the duplicate.
            var c = (Component)Activator.CreateInstance(componentType, true);
            c._gameObject = this;
            _components.Add(c);
            EngineHost.Added(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in _components) if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { var l = new List<T>(); Collect(l, false, true); return l.ToArray(); }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Collect(l, true, includeInactive);
            return l.Count > 0 ? l[0] : default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, true, includeInactive); return l.ToArray(); }
        public T GetComponentInParent<T>()
        {
            for (var t = _transform as Transform; t != null; t = t._parent)
                if (t.gameObject.ActiveChain() && t.gameObject.GetComponent(typeof(T)) is T found) return found;
            return default;
        }

        void Collect<T>(List<T> into, bool children, bool includeInactive)
        {
            if (!includeInactive && !ActiveChain()) return;
            foreach (var c in _components) if (!c._destroyed && c is T t) into.Add(t);
            if (!children) return;
            foreach (var child in _transform._children.ToArray())
                if (includeInactive || child.gameObject._activeSelf) child.gameObject.Collect(into, true, includeInactive);
        }

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            var found = false;
            if (activeInHierarchy)
                foreach (var c in _components.ToArray())
                    if (c is MonoBehaviour && !c._destroyed) found |= EngineHost.Message(c, methodName, value);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
    }

    public partial class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken, _enabledLive, _started, _startQueued;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObject.SendMessage(methodName, value, options);
    }
}
