using System;
using System.Collections.Generic;
using UniRx;

namespace Connect.Logging
{
    /// <summary>
    /// Logging wrappers
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Logs a debug message when a value arrives
        /// 値が届いたときにデバッグログを記録する
        /// </summary>
        public static IObservable<T> LogDebug<T>(this IObservable<T> @this, string message)
        {
            return @this.Do(x => Log.Debug(message, x));
        }

        /// <summary>
        /// Logs an error
        /// </summary>
        public static IObservable<T> LogError<T>(this IObservable<T> @this, string message)
        {
            // The error is only logged. It still reaches subscribers unchanged.
            return @this.DoOnError(ex => Log.Error(message, ex));
        }

        /// <summary>
        /// Logs a debug message when a value arrives (uses a custom formatter to log the value)
        /// 値が届いたときにデバッグログを記録する(値をログに記録するためにカスタムフォーマッターを使用する)
        /// </summary>
        public static IObservable<T> LogDebug<T>(this IObservable<T> @this, string message, Func<T, object> formatter)
        {
            // The formatter runs on every value before Log.Debug is called, so its cost is paid
            // whatever Log.Debug does with the result.
            return @this.Do(x => Log.Debug(message, formatter(x)));
        }

        /// <summary>
        /// This is an iterator, so nothing is logged until the sequence is enumerated. Each item is
        /// logged just before it is yielded, and again on every re-enumeration.
        /// </summary>
        public static IEnumerable<T> LogDebug<T>(this IEnumerable<T> @this, string message)
        {
            foreach (var item in @this)
            {
                Log.Debug(message, item);
                yield return item;
            }
        }

        /// <summary>
        /// Logs all events on the specified observable
        /// </summary>
        public static IObservable<T> LogEvents<T>(this IObservable<T> @this, string prefix)
        {
            // Nothing is logged until something subscribes. Every subscription logs its own events
            // separately.
            return @this.DoOnSubscribe(() => Log.Debug("[{0}] Subscribed", prefix))
                        .DoOnCompleted(() => Log.Debug("[{0}] Completed", prefix))
                        .DoOnCancel(() => Log.Debug("[{0}] Canceled", prefix))
                        .DoOnTerminate(() => Log.Debug("[{0}] Terminated", prefix))
                        .DoOnError(ex => Log.Debug("[{0}] Error: {1}", prefix, ex))
                        .Do(v => Log.Debug("[{0}] Value: {1}", prefix, v));
        }
    }
}
