// Stand-in for the Unity engine: Debug writes to standard output and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        static void Write(LogType type, object message, Object context)
        {
            string text = message == null ? "Null" : message.ToString();
            string stack = type == LogType.Exception || type == LogType.Error ? Environment.StackTrace : "";
            Console.WriteLine((type == LogType.Log ? "" : "[" + type + "] ") + text);
            Application.RaiseLog(text, stack, type);
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message, null);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, null);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, null);
        }

        public static void LogException(Exception exception)
        {
            StandIn.Engine.Exceptions.Add(exception);
            Write(LogType.Exception, exception, null);
        }

        /// <summary>
        /// Draws nothing here; Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f)
        {
        }
    }
}
