// Stand-in for the player's screen and touch input: the typed commands (scene, show, click, type, call, key, wait, quit).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class CommandConsole
    {
        static float? _waitUntil;

        static CommandConsole() => EngineHost.onReset += () => _waitUntil = null;

        // Returns false while the command wants the queue to pause; the host then passes the same line again next frame.
        public static bool Execute(string line, TextWriter output)
        {
            if (_waitUntil.HasValue)
            {
                if (Time.time < _waitUntil.Value) return false;
                _waitUntil = null;
                return true;
            }
            line = line.Trim();
            if (line.Length == 0) return true;
            output.WriteLine("> " + line);
            if (line.StartsWith("#")) return true;
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            try
            {
                switch (command)
                {
                    case "scene": foreach (var root in EngineHost.Roots) Print(root, 0, false, output); break;
                    case "show": if (Find(rest, output) is GameObject shown) Print(shown, 0, true, output); break;
                    case "click": if (Find(rest, output) is GameObject clicked) Click(clicked, output); break;
                    case "type": Type(rest, output); break;
                    case "call": Call(rest, output); break;
                    case "key":
                        if (Enum.TryParse<KeyCode>(rest, true, out var key)) Input.SimulateKeyDown(key);
                        else output.WriteLine($"error: unknown key '{rest}'");
                        break;
                    case "wait":
                        if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds)) output.WriteLine($"error: bad seconds '{rest}'");
                        else if (seconds > 0) { _waitUntil = Time.time + seconds; return false; }
                        break;
                    case "quit": Application.Quit(); break;
                    default: output.WriteLine($"error: unknown command '{command}' (scene, show, click, type, call, key, wait, quit)"); break;
                }
            }
            catch (Exception e)
            {
                // As Unity's event system does with an input handler's exception, it is also logged as unhandled.
                var thrown = (e as TargetInvocationException)?.InnerException ?? e;
                output.WriteLine("error: " + thrown);
                Debug.LogException(thrown);
            }
            return true;
        }

        static void Print(GameObject go, int depth, bool details, TextWriter output)
        {
            var text = new string(' ', depth * 2) + go.name + (go.activeSelf ? "" : " (inactive)");
            if (details)
            {
                var components = go.GetComponents<Component>().Where(c => !(c is Transform)).ToList();
                if (components.Count > 0) text += " [" + string.Join(", ", components.Select(c => c.GetType().Name)) + "]";
                foreach (var c in components) text += Describe(c);
            }
            output.WriteLine(text);
            foreach (Transform child in go.transform) Print(child.gameObject, depth + 1, details, output);
        }

        static string Describe(Component c)
        {
            switch (c)
            {
                case TMP_Text t: return $" text=\"{t.text}\"";
                case TMP_InputField f: return $" input=\"{f.text}\"" + (f.interactable ? "" : " (not interactable)");
                case TMP_Dropdown d: return $" value={d.value}" + (d.value >= 0 && d.value < d.options.Count ? $" \"{d.options[d.value].text}\"" : "");
                case Button b: return b.IsInteractable() ? " (interactable)" : " (not interactable)";
                case Image i: return (i.sprite && i.sprite.name != "m_Sprite" ? $" sprite=\"{i.sprite.name}\"" : "") + (i.color != Color.white ? $" color={i.color}" : "");
                default: return "";
            }
        }

        // PATH: object names from a scene root joined by '/'; among same-named objects an active one is preferred,
        // NAME[i] is the i-th (from 0) of the same-named ones.
        static GameObject Resolve(string path)
        {
            var names = path.Split('/');
            IEnumerable<GameObject> candidates = EngineHost.Roots;
            GameObject found = null;
            foreach (var name in names)
            {
                var matches = candidates.Where(g => g && g.name == name.Trim()).ToList();
                var nth = System.Text.RegularExpressions.Regex.Match(name.Trim(), @"^(.+)\[(\d+)\]$");
                if (matches.Count == 0 && nth.Success)
                    matches = candidates.Where(g => g && g.name == nth.Groups[1].Value).Skip(int.Parse(nth.Groups[2].Value)).Take(1).ToList();
                found = matches.FirstOrDefault(g => g.activeInHierarchy) ?? matches.FirstOrDefault();
                if (found == null) return null;
                candidates = found.transform.Cast<Transform>().Select(t => t.gameObject);
            }
            return found;
        }

        static GameObject Find(string path, TextWriter output)
        {
            var go = Resolve(path);
            if (go == null) output.WriteLine($"error: no object '{path}'");
            return go;
        }

        // The longest prefix of "PATH REST" that names an object (names may contain spaces).
        static GameObject Split(string text, bool needRest, out string rest, TextWriter output)
        {
            for (var cut = needRest ? text.LastIndexOf(' ') : text.Length; cut > 0; cut = text.LastIndexOf(' ', cut - 1))
            {
                var go = Resolve(text.Substring(0, cut));
                if (go != null) { rest = text.Substring(cut).Trim(); return go; }
            }
            rest = null;
            output.WriteLine($"error: no object at the start of '{text}'");
            return null;
        }

        static string Blocked(GameObject go)
        {
            if (!go.activeInHierarchy) return "is not active";
            if (EventSystem.all.Count > 0 && EventSystem.current == null) return "cannot be reached: the event system is off";
            for (var t = go.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                // Unity stops this upward check at a CanvasGroup that ignores parent groups. Here
                // every enabled group up to the root is checked.
                if (group && group.enabled && !group.blocksRaycasts) return "is under a CanvasGroup that blocks no raycasts";
            }
            var raycaster = go.GetComponentInParent<GraphicRaycaster>();
            if (raycaster && !raycaster.enabled) return "is under a disabled GraphicRaycaster";
            return null;
        }

        // A click goes to the first object from the target up to its root that has an enabled pointer-click handler.
        static void Click(GameObject go, TextWriter output)
        {
            var why = Blocked(go);
            if (why != null) { output.WriteLine($"error: {go.name} {why}"); return; }
            for (var t = go.transform; t != null; t = t.parent)
            {
                var handlers = t.GetComponents<Component>().Where(c => c is IPointerClickHandler && (!(c is Behaviour b) || b.enabled)).ToList();
                if (handlers.Count == 0) continue;
                var button = handlers.OfType<Selectable>().FirstOrDefault(s => !s.IsInteractable());
                // Unity's Button quietly ignores a click while it is not interactable, and the
                // object's other click handlers still run. Here the whole click stops with an
                // error.
                if (button != null) { output.WriteLine($"error: {button.name} is not interactable"); return; }
                // Unity's input module sends pointer down and pointer up before the click and
                // fills in the pointer's position and button. Here only OnPointerClick runs, with
                // that data left unset. No raycast decides which graphic lies on top, so a covered
                // object still gets the click.
                var data = new PointerEventData(EventSystem.current);
                foreach (IPointerClickHandler h in handlers) h.OnPointerClick(data);
                return;
            }
            output.WriteLine($"error: nothing to click on {go.name}");
        }

        static void Type(string text, TextWriter output)
        {
            if (text == "TouchScreenKeyboard" || text.StartsWith("TouchScreenKeyboard "))
            {
                if (!TouchScreenKeyboard.Submit(text.Substring(19).Trim())) output.WriteLine("error: no on-screen keyboard is open");
                return;
            }
            var go = Split(text, false, out var value, output);
            if (go == null) return;
            var field = go.GetComponent<TMP_InputField>();
            if (field == null) { output.WriteLine($"error: {go.name} has no TMP_InputField"); return; }
            var why = Blocked(go) ?? (field.enabled && field.IsInteractable() ? null : "is not interactable");
            if (why != null) { output.WriteLine($"error: {go.name} {why}"); return; }
            // Typing in Unity raises onValueChanged once per character. Here the whole value
            // arrives at once, so onValueChanged is raised at most once.
            field.text = value;
            field.onEndEdit.Invoke(field.text);
        }

        // A public method of a component on the object, as a scene wires it to a button: arguments from strings.
        static void Call(string text, TextWriter output)
        {
            var go = Split(text, true, out var rest, output);
            if (go == null) return;
            var space = rest.IndexOf(' ');
            var name = space < 0 ? rest : rest.Substring(0, space);
            var argText = space < 0 ? "" : rest.Substring(space + 1).Trim();
            foreach (var c in go.GetComponents<Component>())
                foreach (var m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == name))
                {
                    var ps = m.GetParameters();
                    var parts = ps.Length == 1 ? new[] { argText } : argText.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (ps.Length == 0 && argText.Length > 0 || ps.Length > 0 && parts.Length != ps.Length) continue;
                    object[] args;
                    try { args = ps.Select((p, i) => Convert(parts[i], p.ParameterType)).ToArray(); }
                    catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException || e is OverflowException) { continue; }
                    var result = m.Invoke(c, args);
                    if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
                    else if (m.ReturnType != typeof(void)) output.WriteLine($"= {result}");
                    return;
                }
            output.WriteLine($"error: no public method {name} taking '{argText}' on {go.name}");
        }

        static object Convert(string s, System.Type type)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (t == typeof(string)) return s;
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(bool)) return bool.Parse(s);
            return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }
    }
}
