// Stand-in for UnityEngine.UI (Unity UI): layout components (state only, no layout pass), ScrollRect, RectOffset.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public partial class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { m_Left = left; m_Right = right; m_Top = top; m_Bottom = bottom; }
        public int left { get => m_Left; set => m_Left = value; }
        public int right { get => m_Right; set => m_Right = value; }
        public int top { get => m_Top; set => m_Top = value; }
        public int bottom { get => m_Bottom; set => m_Bottom = value; }
    }

    public abstract partial class LayoutGroup : UIBehaviour
    {
    }

    public partial class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] Vector2 m_Spacing = Vector2.zero;
        [SerializeField] int m_ConstraintCount = 2;

        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Math.Max(1, value); }
    }

    public partial class LayoutElement : UIBehaviour
    {
        [SerializeField] float m_MinHeight = -1;

        public virtual float minHeight { get => m_MinHeight; set => m_MinHeight = value; }
    }

    public partial class ScrollRect : UIBehaviour
    {
        [Serializable] public partial class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true, m_Vertical = true;
        [SerializeField] Vector2 m_NormalizedPosition = new Vector2(0, 1);
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        /// <summary>
        /// These read back the stored pair. Unity's ScrollRect works out its normalized positions
        /// from the content and viewport bounds.
        /// </summary>
        public float horizontalNormalizedPosition { get => m_NormalizedPosition.x; set => normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
        public float verticalNormalizedPosition { get => m_NormalizedPosition.y; set => normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }

        public Vector2 normalizedPosition
        {
            get => m_NormalizedPosition;
            // The setter stores the value and raises onValueChanged at once, and only on a real
            // change; it moves no content. Unity's setter moves the content, and its
            // onValueChanged fires from LateUpdate once the content has moved.
            set
            {
                if (value == m_NormalizedPosition) return;
                m_NormalizedPosition = value;
                m_OnValueChanged.Invoke(value);
            }
        }
    }
}
