/*
 * Pairs each application pause with the resume that follows it, with both times in UTC.
 */
using System;
using UniRx;
using Connect.Utilities.ExtensionMethods.Reactive;

namespace Connect.UnityBridge
{
    public static class Lifecycle
    {
        public struct PauseTimings
        {
            public DateTime PauseTime;
            public DateTime UnpauseTime;
        }

        public static IObservable<PauseTimings> OnApplicationUnpause { get; }

        static Lifecycle()
        {
            // True means paused; Select stamps the time when each event arrives.
            IObservable<DateTime> pauseTimings = Observable.EveryApplicationPause().WhereTrue().Select(_ => DateTime.UtcNow);
            IObservable<DateTime> unpauseTimings = Observable.EveryApplicationPause().WhereFalse().Select(_ => DateTime.UtcNow);

            // Zip matches by position, the nth pause with the nth resume.
            OnApplicationUnpause = pauseTimings.Zip(unpauseTimings, (pt, ut) => new PauseTimings() { PauseTime = pt, UnpauseTime = ut });
        }
    }
}
