using System;
using UniRx;

namespace Connect.Utilities
{
    public static class Timer
    {
        /// <summary>Emits once, on the main thread, after the given number of seconds.</summary>
        public static IObservable<Unit> Seconds(double seconds)
        {
            return Observable.Timer(TimeSpan.FromSeconds(seconds)).Select(_ => Unit.Default);
        }

        public static IDisposable Seconds(double seconds, Action action)
        {
            // Disposing the result before it fires keeps the action from running.
            return Seconds(seconds).Subscribe(_ => action());
        }
    }
}
