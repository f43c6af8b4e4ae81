/*
 * A static logging hub where every level method funnels into LogInternal. LogInternal drops null
 * messages, signals the onError subject for Error and Fatal, filters by MinimumLogLevel, and then
 * hands the message and args to each configured ILogger in array order. StackTrace and Timing
 * build extra Debug messages on top of this path.
 */
using System;
using System.Linq;
using System.Diagnostics;
using UniRx;

namespace Connect.Logging
{
    /// <summary>
    /// Logger suite
    /// </summary>
    public static class Log
    {
        private static readonly Subject<Unit> onError = new Subject<Unit>();

        /// <summary>
        /// Loggers configured
        /// </summary>
        public static ILogger[] Loggers = new ILogger[0];

        /// <summary>
        /// The minimum log level to emit
        /// 出力する最小ログレベル
        /// </summary>
        public static LogLevel MinimumLogLevel = LogLevel.Verbose;

        /// <summary>
        /// Observable for error logs
        /// </summary>
        public static IObservable<Unit> OnError
        {
            get
            {
                // Subscribers receive error notifications marshalled onto the main thread,
                // whichever thread logged the error.
                return onError.ObserveOnMainThread();
            }
        }

        public static void Verbose(string message, params object[] args)
        {
            LogInternal(LogLevel.Verbose, message, args);
        }

        public static void Debug(string message, params object[] args)
        {
            LogInternal(LogLevel.Debug, message, args);
        }

        public static void Information(string message, params object[] args)
        {
            LogInternal(LogLevel.Information, message, args);
        }

        public static void Warning(string message, params object[] args)
        {
            LogInternal(LogLevel.Warning, message, args);
        }

        public static void Error(string message, params object[] args)
        {
            LogInternal(LogLevel.Error, message, args);
        }

        public static void Fatal(string message, params object[] args)
        {
            LogInternal(LogLevel.Fatal, message, args);
        }

        public static void Error(Exception ex)
        {
            // The exception object becomes the single format argument after its own message.
            LogInternal(LogLevel.Error, ex.Message, ex);
        }

        /// <summary>
        /// Logs only a debug logs with stack trace
        /// </summary>
        public static void StackTrace(string message, params object[] args)
        {
            // GetFrames can return null, so an empty array keeps the join below working; passing
            // true captures file names and line numbers where symbols exist.
            var frames = new StackTrace(true).GetFrames() ?? new StackFrame[] { };
            // Each frame becomes "file:line method", and the frames are joined with newlines.
            var stackTrace = string.Join("\n", frames.Select(x => string.Format("{0}:{1} {2}", x.GetFileName(), x.GetFileLineNumber(), x.GetMethod().Name)).ToArray());
            LogInternal(LogLevel.Debug, message, args, stackTrace);
        }

        /// <summary>
        /// Logs the elapsed time with the specified message when disposed
        /// </summary>
        public static IDisposable Timing(string message, params object[] args)
        {
            var sw = Stopwatch.StartNew();
            // Elapsed time is read when the disposable is disposed, not when Timing is called; for
            // example, disposing after 120ms logs "Timing load: 120ms".
            return Disposable.Create(() => Debug(string.Format("Timing {0}: {1}ms", message, sw.ElapsedMilliseconds), args));
        }

        /// <summary>
        /// Outputs a log in specified log level and content
        /// </summary>
        public static void LogInternal(LogLevel logLevel, string message, params object[] args)
        {
            if (message == null)
            {
                return;
            }

            // Error and Fatal are signalled before the level filter runs, so OnError still fires
            // when MinimumLogLevel suppresses the output.
            if (logLevel >= LogLevel.Error)
            {
                onError.OnNext(Unit.Default);
            }

            // With MinimumLogLevel at Warning (3), a Debug (1) message stops here.
            if (logLevel < MinimumLogLevel)
            {
                return;
            }

            foreach (var logger in Loggers)
            {
                logger.Log(logLevel, message, args);
            }
        }
    }

    /// <summary>
    /// Log interface
    /// </summary>
    public interface ILogger
    {
        void Log(LogLevel logLevel, string message, params object[] args);
    }

    /// <summary>
    /// Log level settings
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// The numeric order of these values drives the comparisons in LogInternal.
        /// </summary>
        Verbose = 0,
        Debug,
        Information,
        Warning,
        Error,
        Fatal
    }
}
