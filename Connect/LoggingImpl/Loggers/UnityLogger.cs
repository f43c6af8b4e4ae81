/*
 * Forwards log calls to Unity's console at a matching severity. It also remembers the last
 * message, so that Unity's own echo of it can be recognized and dropped once through
 * EatLogMessage.
 */
using Connect.Logging;
using Connect.Utilities;
using UnityEngine;
using Debug = UnityEngine.Debug;
using System.Linq;
using Connect.UnityBridge;

namespace Connect.LoggingImpl.Loggers
{
    public class UnityLogData
    {
        public string StackTrace;
        public LogType LogType;
    }
    public class UnityLogger : Singleton<UnityLogger>, ILogger
    {
        private static string lastLogMessage = "";
        public void Log(LogLevel logLevel, string message, params object[] args)
        {
            // A call whose only argument is a UnityLogData is dropped without output.
            if (args.Length == 1 && (args[0] as UnityLogData)!= null)
            {
                return;
            }

            // The first UnityEngine.Object argument becomes the console context object, and is
            // null when there is none.
            var unityEngineObj = args.FirstOrDefault(arg => arg is UnityEngine.Object) as UnityEngine.Object;

		message = PropertySerializer.ExpandTemplate(message, args);

		lastLogMessage = message; // So we can mask Unity's log event
		
		switch (logLevel)
			{
				case LogLevel.Warning:
					Debug.LogWarning(message, unityEngineObj);
					break;
				case LogLevel.Fatal:
				case LogLevel.Error:
					Debug.LogError(message, unityEngineObj);
					break;
				case LogLevel.Debug:
				case LogLevel.Information:
				case LogLevel.Verbose:
					Debug.Log(message, unityEngineObj);
					break;
				default:
					throw new System.ArgumentOutOfRangeException(nameof(logLevel), logLevel, null);
			}
		}
		
		// In most cases (except critical failures) this LogEvent has already been logged by <code>Log</code>
		// so we need not log it again.
		public static bool EatLogMessage(string logMessage) {
			if (logMessage == lastLogMessage) {
				// Clearing it means a later identical message is not eaten unless Log records it
				// again.
				lastLogMessage = null;
				return true;
			} else {
				return false;
			}
		}
	}
}
