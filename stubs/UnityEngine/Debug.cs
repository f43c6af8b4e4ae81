// Stand-in of UnityEngine.Debug/LogType (not Unity's code): prints to the console and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(string message) { Write(message, "", LogType.Log); }

        /// <summary>
        /// This stub ignores context, while Unity uses it to tie the message to an object.
        /// </summary>
        public static void Log(string message, Object context) { Log(message); }

        public static void LogWarning(string message, Object context) { Write(message, "", LogType.Warning); }

        public static void LogError(string message, Object context) { Write(message, "", LogType.Error); }

        internal static void LogException(Exception e) { Write(e.GetType().Name + ": " + e.Message, e.ToString(), LogType.Exception); }

        static void Write(string message, string stackTrace, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
            if (type == LogType.Exception) Console.WriteLine(stackTrace);
            Application.RaiseLogMessage(message, stackTrace, type);
        }
    }
}
