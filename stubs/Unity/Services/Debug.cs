// Stand-in for UnityEngine (Unity engine): Debug logging to standard output, raising Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public partial class Debug
    {
        public static void Log(object message) => Write(LogType.Log, Text(message), "");
        /// <summary>
        /// The context object is ignored. In Unity, the editor console uses it to point at that
        /// object.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, Text(message), "");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write(LogType.Error, Text(message), "");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        public static void LogException(Exception exception) =>
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        public static void LogException(Exception exception, Object context) => LogException(exception);

        static string Text(object message) => message == null ? "Null" : message.ToString();

        static void Write(LogType type, string condition, string stackTrace)
        {
            var prefix = type switch { LogType.Warning => "Warning: ", LogType.Error => "Error: ", LogType.Exception => "Exception: ", _ => "" };
            Console.Out.WriteLine(type == LogType.Exception && stackTrace != "" ? prefix + condition + "\n" + stackTrace : prefix + condition);
            if (Application.isMainThread) Application.RaiseLogMessage(condition, stackTrace, type);
        }
    }
}
