// Stand-in for In-game Debug Console (IngameDebugConsole): the command table and its execution by name; the console window is not drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

namespace IngameDebugConsole
{
    // The console window's command line: a submitted line runs as a console command.
    public class DebugLogManager : MonoBehaviour
    {
        [SerializeField] TMPro.TMP_InputField commandInputField;

        void Awake() => commandInputField.onEndEdit.AddListener(OnSubmitCommand);

        void OnSubmitCommand(string command)
        {
            if (string.IsNullOrWhiteSpace(command)) return;
            commandInputField.text = "";
            DebugLogConsole.ExecuteCommand(command);
        }
    }

    /// <summary>
    /// This stub registers no built-in commands, unlike the real console, which adds help and
    /// sysinfo itself. Arguments convert only through Enum.Parse and Convert.ChangeType, so vector
    /// and other types that the real parsers accept fail here.
    /// </summary>
    public static class DebugLogConsole
    {
        class ConsoleMethodInfo
        {
            public string description;
            public MethodInfo method;
            public object instance;
        }

        static readonly Dictionary<string, ConsoleMethodInfo> _methods = new Dictionary<string, ConsoleMethodInfo>(StringComparer.OrdinalIgnoreCase);

        public static void AddCommandInstance(string command, string description, string methodName, object instance)
        {
            var method = instance?.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
            if (method == null) { Debug.LogError($"Method {methodName} couldn't be found in {instance?.GetType()}"); return; }
            _methods[command] = new ConsoleMethodInfo { description = description, method = method, instance = method.IsStatic ? null : instance };
        }

        public static void ExecuteCommand(string command)
        {
            var words = new List<string>();
            foreach (Match match in Regex.Matches(command ?? "", "\"([^\"]*)\"|(\\S+)"))
                words.Add(match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value);
            if (words.Count == 0) return;
            if (!_methods.TryGetValue(words[0], out var info)) { Debug.LogWarning("Can't find command: " + words[0]); return; }
            var parameters = info.method.GetParameters();
            if (parameters.Length != words.Count - 1)
            {
                Debug.LogWarning($"Parameter count mismatch: '{words[0]}' takes {parameters.Length} parameter(s) ({info.description})");
                return;
            }
            var values = new object[parameters.Length];
            for (var i = 0; i < parameters.Length; i++)
            {
                var type = parameters[i].ParameterType;
                try { values[i] = type.IsEnum ? Enum.Parse(type, words[i + 1], true) : Convert.ChangeType(words[i + 1], type, CultureInfo.InvariantCulture); }
                catch (Exception) { Debug.LogWarning($"Couldn't parse {words[i + 1]} to {type.Name}"); return; }
            }
            try
            {
                var result = info.method.Invoke(info.instance, values);
                if (info.method.ReturnType != typeof(void)) Debug.Log(result?.ToString() ?? "null");
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }
}
