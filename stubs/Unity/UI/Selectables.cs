// Stand-in for UnityEngine.UI (Unity UI): Selectable and Button (onClick raised by a pointer click).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [NonSerialized] Graphic m_TargetGraphic; // a scene gives a selectable its own graphic: found (or added) on first use

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        public Graphic targetGraphic
        {
            get
            {
                if (!m_TargetGraphic) m_TargetGraphic = GetComponent<Graphic>();
                if (!m_TargetGraphic) m_TargetGraphic = gameObject.AddComponent<Image>();
                return m_TargetGraphic;
            }
            set => m_TargetGraphic = value;
        }

        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            // Every ancestor's CanvasGroup is checked with no stop at one that has
            // ignoreParentGroups set. Unity stops the walk there, so groups above such a group do
            // not block it.
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group && group.enabled && !group.interactable) return false;
            }
            return true;
        }
    }

    public partial class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public partial class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // eventData is ignored, so a click with any button counts. Unity's Button reacts only
            // to the left button.
            if (isActiveAndEnabled && IsInteractable()) m_OnClick.Invoke();
        }
    }
}
