// Small replacement of UniRx's API written for this project (not UniRx's code): the main thread and the frame loop.
// Main-thread work runs on UnityEngine.FrameLoop: FrameLoop.Post queues it for the next RunFrame, FrameLoop.Update fires each frame.
using System;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;
using RxC = System.Reactive.Concurrency;

namespace UniRx
{
    /// <summary>Runs work later, on its own thread or loop.</summary>
    public interface IScheduler
    {
        DateTimeOffset Now { get; }
        IDisposable Schedule(Action action);
        IDisposable Schedule(TimeSpan dueTime, Action action);
    }

    public static class Scheduler
    {
        /// <summary>Runs work on the frame loop (the next frame, or the first frame after the due time).</summary>
        public static IScheduler MainThread => MainThreadScheduler.Instance;
    }

    public static class MainThreadDispatcher
    {
        /// <summary>Queues the action for the next frame; safe from any thread.</summary>
        public static void Post(Action action) { FrameLoop.Post(action); }

        public static void Post(Action<object> action, object state) { FrameLoop.Post(() => action(state)); }
    }

    /// <summary>
    /// The default scheduler of the time operators: the due time is waited on a pool timer,
    /// then the work is posted to the frame loop, so it runs on the main thread in the next frame.
    /// </summary>
    sealed class MainThreadScheduler : IScheduler, RxC.IScheduler
    {
        public static readonly MainThreadScheduler Instance = new MainThreadScheduler();

        public DateTimeOffset Now => DateTimeOffset.UtcNow;

        public IDisposable Schedule(Action action) => Schedule(TimeSpan.Zero, action);

        public IDisposable Schedule(TimeSpan dueTime, Action action) =>
            Schedule(action, dueTime, (_, a) => { a(); return Disposable.Empty; });

        public IDisposable Schedule<TState>(TState state, Func<RxC.IScheduler, TState, IDisposable> action) =>
            Schedule(state, TimeSpan.Zero, action);

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<RxC.IScheduler, TState, IDisposable> action) =>
            Schedule(state, dueTime - Now, action);

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<RxC.IScheduler, TState, IDisposable> action)
        {
            var work = new Work();
            Action run = () => { if (!work.IsDisposed) work.SetInner(action(this, state)); };
            if (dueTime <= TimeSpan.Zero) FrameLoop.Post(run);
            else work.SetTimer(RxC.Scheduler.Schedule(RxC.Scheduler.Default, dueTime, () => FrameLoop.Post(run)));
            return work;
        }

        sealed class Work : ICancelable
        {
            readonly object gate = new object();
            IDisposable timer, inner;
            bool disposed;

            public bool IsDisposed { get { lock (gate) return disposed; } }

            public void SetTimer(IDisposable d) { if (!TrySet(ref timer, d)) d.Dispose(); }
            public void SetInner(IDisposable d) { if (!TrySet(ref inner, d)) d.Dispose(); }

            bool TrySet(ref IDisposable slot, IDisposable d)
            {
                lock (gate)
                {
                    if (disposed) return false;
                    slot = d;
                    return true;
                }
            }

            public void Dispose()
            {
                IDisposable t, i;
                lock (gate)
                {
                    if (disposed) return;
                    disposed = true;
                    t = timer;
                    i = inner;
                }
                t?.Dispose();
                i?.Dispose();
            }
        }
    }

    public static partial class Observable
    {
        /// <summary>Emits FrameLoop.FrameCount on the main thread each frame (from the Update phase).</summary>
        public static IObservable<long> EveryUpdate() =>
            Rx.Create<long>(observer =>
            {
                var cancel = new BooleanDisposable();
                Action tick = () => { if (!cancel.IsDisposed) observer.OnNext(FrameLoop.FrameCount); };
                FrameLoop.Update += tick;
                return Disposable.Create(() =>
                {
                    cancel.Dispose();
                    FrameLoop.Update -= tick;
                });
            });

        /// <summary>Emits Unit once in the next frame, then completes.</summary>
        public static IObservable<Unit> NextFrame() =>
            Rx.Create<Unit>(observer =>
            {
                var cancel = new BooleanDisposable();
                FrameLoop.Post(() =>
                {
                    if (cancel.IsDisposed) return;
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                });
                return cancel;
            });

        /// <summary>Delivers every notification on the main thread in the next frame (always queued, even from the main thread).</summary>
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) =>
            ObserveOn(source, MainThreadScheduler.Instance);

        /// <summary>Delivers every notification through the scheduler, in order.</summary>
        public static IObservable<T> ObserveOn<T>(this IObservable<T> source, IScheduler scheduler) =>
            Rx.Create<T>(observer =>
            {
                var cancel = new BooleanDisposable();
                Action<Action> post = a => scheduler.Schedule(() => { if (!cancel.IsDisposed) a(); });
                var subscription = source.Subscribe(
                    x => post(() => observer.OnNext(x)),
                    e => post(() => observer.OnError(e)),
                    () => post(observer.OnCompleted));
                return StableCompositeDisposable.Create(cancel, subscription);
            });

        /// <summary>Delivers each value and the completion frameCount frames later on the main thread; an error at once.</summary>
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount)
        {
            if (frameCount <= 0) return source;
            return Rx.Create<T>(observer =>
            {
                var cancel = new BooleanDisposable();
                Action<Action> later = a => PostAfterFrames(frameCount, () => { if (!cancel.IsDisposed) a(); });
                var subscription = source.Subscribe(
                    x => later(() => observer.OnNext(x)),
                    observer.OnError,
                    () => later(observer.OnCompleted));
                return StableCompositeDisposable.Create(cancel, subscription);
            });
        }

        static void PostAfterFrames(int frames, Action action)
        {
            if (frames <= 1) FrameLoop.Post(action);
            else FrameLoop.Post(() => PostAfterFrames(frames - 1, action));
        }

        /// <summary>Emits the latest value on the main thread once frameCount frames pass without a newer one.</summary>
        public static IObservable<T> ThrottleFrame<T>(this IObservable<T> source, int frameCount) =>
            Rx.Create<T>(observer =>
            {
                var gate = new object();
                var cancel = new BooleanDisposable();
                var pending = false;
                var latest = default(T);
                var dueFrame = 0;
                Action tick = () =>
                {
                    T value;
                    lock (gate)
                    {
                        if (cancel.IsDisposed || !pending || FrameLoop.FrameCount < dueFrame) return;
                        pending = false;
                        value = latest;
                    }
                    observer.OnNext(value);
                };
                FrameLoop.Update += tick;
                var subscription = source.Subscribe(
                    x =>
                    {
                        lock (gate)
                        {
                            latest = x;
                            pending = true;
                            dueFrame = FrameLoop.FrameCount + Math.Max(frameCount, 1);
                        }
                    },
                    observer.OnError,
                    () =>
                    {
                        bool flush;
                        T value;
                        lock (gate)
                        {
                            flush = pending;
                            pending = false;
                            value = latest;
                        }
                        if (flush) observer.OnNext(value);
                        observer.OnCompleted();
                    });
                return Disposable.Create(() =>
                {
                    cancel.Dispose();
                    FrameLoop.Update -= tick;
                    subscription.Dispose();
                });
            });
    }
}
