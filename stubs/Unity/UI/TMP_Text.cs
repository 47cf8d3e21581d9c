// Stand-in for TMPro (TextMeshPro): TMP_Text, TextMeshProUGUI, font assets, text enums, TMPro_EventManager, FastAction.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags] public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512 }
    public enum TextAlignmentOptions { TopLeft = 257, Top = 258, TopRight = 260, Left = 513, Center = 514, Right = 516, Justified = 520, BottomLeft = 1025, Bottom = 1026, BottomRight = 1028 }
    public enum TextOverflowModes { Overflow = 0, Ellipsis = 1, Masking = 2, Truncate = 3, ScrollRect = 4, Page = 5, Linked = 6 }
    public enum TextureMappingOptions { Character = 0, Line = 1, Paragraph = 2, MatchAspect = 3 }
    public enum VertexSortingOrder { Normal, Reverse }

    public partial class TMP_FontAsset : ScriptableObject { }
    public partial class TMP_SpriteAsset : ScriptableObject { }

    public partial class FastAction<A>
    {
        readonly List<Action<A>> _delegates = new List<Action<A>>();

        public void Add(Action<A> rhs) { if (!_delegates.Contains(rhs)) _delegates.Add(rhs); }
        public void Remove(Action<A> rhs) => _delegates.Remove(rhs);
        public void Call(A param) { foreach (var d in _delegates.ToArray()) d(param); }
    }

    public static partial class TMPro_EventManager
    {
        public static readonly FastAction<UnityEngine.Object> TEXT_CHANGED_EVENT = new FastAction<UnityEngine.Object>();
    }

    public abstract partial class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";

        public virtual string text
        {
            get => m_text;
            set
            {
                // Unity's TextMeshPro marks the text dirty here and raises TEXT_CHANGED_EVENT
                // later, when the mesh is generated during the canvas update. This stub raises the
                // event inside the setter on every change.
                if (m_text == value) return;
                m_text = value ?? "";
                TMPro_EventManager.TEXT_CHANGED_EVENT.Call(this);
            }
        }

        public TMP_FontAsset font { get; set; }
        public TMP_SpriteAsset spriteAsset { get; set; }
        [field: SerializeField] public FontStyles fontStyle { get; set; }
        [field: SerializeField] public float fontSize { get; set; } = 36;
        [field: SerializeField] public bool enableAutoSizing { get; set; }
        [field: SerializeField] public float fontSizeMin { get; set; } = 18;
        [field: SerializeField] public float fontSizeMax { get; set; } = 72;
        [field: SerializeField] public float characterWidthAdjustment { get; set; }
        [field: SerializeField] public float lineSpacingAdjustment { get; set; }
        [field: SerializeField] public float characterSpacing { get; set; }
        [field: SerializeField] public float wordSpacing { get; set; }
        [field: SerializeField] public float lineSpacing { get; set; }
        [field: SerializeField] public float paragraphSpacing { get; set; }
        [field: SerializeField] public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        [field: SerializeField] public float wordWrappingRatios { get; set; } = 0.4f;
        [field: SerializeField] public bool enableWordWrapping { get; set; } = true;
        [field: SerializeField] public TextOverflowModes overflowMode { get; set; }
        [field: SerializeField] public TextureMappingOptions horizontalMapping { get; set; }
        [field: SerializeField] public TextureMappingOptions verticalMapping { get; set; }
        [field: SerializeField] public float mappingUvLineOffset { get; set; }
        [field: SerializeField] public virtual Vector4 margin { get; set; }
        [field: SerializeField] public VertexSortingOrder geometrySortingOrder { get; set; }
        [field: SerializeField] public bool richText { get; set; } = true;
        [field: SerializeField] public bool parseCtrlCharacters { get; set; } = true;
        [field: SerializeField] public bool useMaxVisibleDescender { get; set; } = true;
        [field: SerializeField] public bool enableKerning { get; set; } = true;
        [field: SerializeField] public bool extraPadding { get; set; }

        // Rough text metrics: half an em per character, wrapping at the rect's width, 1.2 em per line.
        public Vector2 GetPreferredValues()
        {
            float em = fontSize, width = rectTransform != null ? rectTransform.rect.width - margin.x - margin.z : 0;
            float line = 0, widest = 0;
            int lines = text.Length > 0 ? 1 : 0;
            foreach (var c in text)
            {
                bool wrap = enableWordWrapping && width > 0 && line + em / 2 > width;
                if (c == '\n' || wrap) { lines++; widest = Math.Max(widest, line); line = c == '\n' ? 0 : em / 2; }
                else line += em / 2;
            }
            return new Vector2(Math.Max(widest, line) + margin.x + margin.z, lines * em * 1.2f + margin.y + margin.w);
        }
    }

    public partial class TextMeshProUGUI : TMP_Text
    {
        /// <summary>
        /// No mesh is built here. TextMeshPro's own Rebuild generates the text geometry during the
        /// PreRender stage of the canvas update.
        /// </summary>
        public override void Rebuild(CanvasUpdate update) { }
    }
}
