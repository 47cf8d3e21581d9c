// Stand-in for UnityEngine.EventSystems (Unity UI): UIBehaviour, EventSystem, pointer events and handler interfaces.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract partial class UIBehaviour : MonoBehaviour
    {
    }

    public partial interface IEventSystemHandler
    {
    }

    public partial interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public partial class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public partial class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public partial class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> _enabled = new List<EventSystem>();
        internal static readonly List<EventSystem> all = new List<EventSystem>();

        /// <summary>
        /// Here the setter moves or inserts any value, including a system that was never enabled.
        /// Unity only reorders an EventSystem already in its enabled list and logs an error for an
        /// unknown one.
        /// </summary>
        public static EventSystem current { get => _enabled.Count > 0 ? _enabled[0] : null; set { _enabled.Remove(value); _enabled.Insert(0, value); } }

        protected virtual void Awake() => all.Add(this);
        protected virtual void OnEnable() => _enabled.Add(this);
        protected virtual void OnDisable() => _enabled.Remove(this);
        protected virtual void OnDestroy() => all.Remove(this);
    }
}
