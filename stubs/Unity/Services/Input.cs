// Stand-in for UnityEngine (Unity engine): Input (keys pressed by the console for one frame; the finger's release is the key Mouse0), KeyCode, TouchScreenKeyboard, GUILayout.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, Mouse0 = 323,
    }

    public sealed partial class Input
    {
        class Press { public int simulatedAt, frame = -1; }
        static readonly Dictionary<KeyCode, Press> _presses = new Dictionary<KeyCode, Press>();

        // Stand-in only: the key goes down and up within the first frame whose scripts ask for it (this frame or the next).
        public static void SimulateKeyDown(KeyCode key)
        {
            lock (_presses) _presses[key] = new Press { simulatedAt = Time.frameCount };
        }

        static bool Pressed(KeyCode key)
        {
            lock (_presses)
            {
                if (!_presses.TryGetValue(key, out var p)) return false;
                var now = Time.frameCount;
                if (p.frame < 0 && now <= p.simulatedAt + 1) p.frame = now;
                if (p.frame == now) return true;
                _presses.Remove(key);
                return false;
            }
        }

        public static bool GetKeyDown(KeyCode key) => Pressed(key);
        public static bool GetKey(KeyCode key) => Pressed(key);
        public static bool GetKeyUp(KeyCode key) => Pressed(key);

        public static Vector3 mousePosition => Vector3.zero;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => button == 0 && Pressed(KeyCode.Mouse0);
    }

    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

    public partial class TouchScreenKeyboard
    {
        public enum Status { Visible, Done, Canceled, LostFocus }

        public string text { get; set; }
        public Status status { get; set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default,
            bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "", int characterLimit = 0) =>
            _open = new TouchScreenKeyboard { text = text ?? "" };

        static TouchScreenKeyboard _open;

        public static bool visible => _open != null && _open.status == Status.Visible;

        // Stand-in only: the player types TEXT on the open keyboard and presses Done (the typed command `type TouchScreenKeyboard TEXT`).
        public static bool Submit(string text)
        {
            if (!visible) return false;
            (_open.text, _open.status, _open) = (text, Status.Done, null);
            return true;
        }
    }

    public sealed partial class GUILayoutOption { }

    public partial class GUILayout
    {
        public static void Box(string text, params GUILayoutOption[] options) { }
    }
}
