/*
 * Keeps the TextMeshProUGUI on a child in step with the one on its parent, in edit mode as well as
 * play mode. Initialize finds both components, registers with TextMeshPro's global text-changed
 * event and copies the settings once. After that, each change event from the parent's text copies
 * the font, spacing, layout and text settings again and rebuilds the mirror. Update also copies
 * the parent's enabled flag every frame. When both are RTLTextMeshPro, it copies OriginalText and
 * the Farsi and PreserveNumbers options instead of the plain text. CreateDuplicateFromTarget
 * builds such a mirror child under a source object.
 */
using TMPro;
using UnityEngine;
using RTLTMPro;
using UnityEngine.UI;

// ReSharper disable InconsistentNaming
namespace Sysavan.Core.Views
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TextMeshProMirror : MonoBehaviour
    {
        public const string WARNING_MESSAGE_NO_TMP_COMPONENT_FOUND =
            "There's no TextMeshProUGUI on the GameObject or the parent";

        public TextMeshProUGUI target { get; private set; }
        public TextMeshProUGUI self { get; private set; }


        public static void CreateDuplicateFromTarget(GameObject source)
        {
            // The new object gets the same component type as the source's text, so an
            // RTLTextMeshPro source produces an RTLTextMeshPro mirror.
            var newTextMeshProUGUI = new GameObject(source.name + " Mirror", source.GetComponent<TextMeshProUGUI>().GetType()).transform;
            // Parenting comes before adding the mirror, because the mirror's Awake looks for its
            // target on the parent.
            newTextMeshProUGUI.SetParent(source.transform, false);
            newTextMeshProUGUI.gameObject.AddComponent<TextMeshProMirror>();
        }


        private void Awake()
        {
            Initialize();
        }

        public void Initialize()
        {
            self = GetComponent<TextMeshProUGUI>();
            target = transform.parent.GetComponent<TextMeshProUGUI>();
            
            if (!self || !target)
            {
                Debug.LogWarning(WARNING_MESSAGE_NO_TMP_COMPONENT_FOUND);
            }

            // Unregistering before registering means repeated Initialize calls start from a fresh
            // registration.
            UnregisterTargetEventListener();
            RegisterTargetEventListener();
            ReflectChanges();
        }

        private void Update()
        {
            // Assigns only when the flags differ, so an unchanged flag causes no enable or disable
            // callbacks.
            if (self.enabled != target.enabled)
            {
                self.enabled = target.enabled;
            }
        }

        private void OnDestroy()
        {
            UnregisterTargetEventListener();
        }

        public void RegisterTargetEventListener()
        {
            TMPro_EventManager.TEXT_CHANGED_EVENT.Add(OnTextChanged);
        }

        private void OnTextChanged(Object textMeshPro)
        {
            // The event is shared by all text objects, so changes on any object other than target
            // are ignored.
            if (textMeshPro != target)
            {
                return;
            }

            ReflectChanges();

            // Rebuilds at once instead of waiting for the next canvas update.
            self.Rebuild(CanvasUpdate.PreRender);
        }

        public void UnregisterTargetEventListener()
        {
            TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(OnTextChanged);
        }

        public void ReflectChanges()
        {
            // Does nothing when either component is missing, as in the case Initialize warned
            // about.
            if (!self || !target)
            {
                return;
            }

            self.font = target.font;
            self.fontStyle = target.fontStyle;
            self.fontSize = target.fontSize;
            self.enableAutoSizing = target.enableAutoSizing;
            self.fontSizeMin = target.fontSizeMin;
            self.fontSizeMax = target.fontSizeMax;
            self.characterWidthAdjustment = target.characterWidthAdjustment;
            self.lineSpacingAdjustment = target.lineSpacingAdjustment;
            self.characterSpacing = target.characterSpacing;
            self.wordSpacing = target.wordSpacing;
            self.lineSpacing = target.lineSpacing;
            self.paragraphSpacing = target.paragraphSpacing;
            self.alignment = target.alignment;
            self.wordWrappingRatios = target.wordWrappingRatios;
            self.enableWordWrapping = target.enableWordWrapping;
            self.overflowMode = target.overflowMode;
            self.horizontalMapping = target.horizontalMapping;
            self.verticalMapping = target.verticalMapping;
            self.mappingUvLineOffset = target.mappingUvLineOffset;
            self.margin = target.margin;
            self.geometrySortingOrder = target.geometrySortingOrder;
            self.richText = target.richText;
            self.parseCtrlCharacters = target.parseCtrlCharacters;
            self.useMaxVisibleDescender = target.useMaxVisibleDescender;
            self.spriteAsset = target.spriteAsset;
            self.enableKerning = target.enableKerning;
            self.extraPadding = target.extraPadding;
            
            var selfRTL = self as RTLTextMeshPro;
            var targetRTL = target as RTLTextMeshPro;

            // The right-to-left branch needs both sides to be RTLTextMeshPro; a mixed pair falls
            // back to copying text.
            if (selfRTL && targetRTL)
            {
                selfRTL.text = targetRTL.OriginalText;
                selfRTL.Farsi = targetRTL.Farsi;
                selfRTL.PreserveNumbers = targetRTL.PreserveNumbers;
            }
            else
            {
                self.text = target.text;
            }
        }
    }
}
