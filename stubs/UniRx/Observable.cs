// Small replacement of UniRx's API written for this project (not UniRx's code): factories and operators,
// handed on to System.Reactive where they mean the same. Subscribe(onNext, ...) itself is System.ObservableExtensions.
// Time operators default to the main thread: their timer runs on the pool and the notification is posted to the frame loop.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Rx = System.Reactive.Linq.Observable;
using RxC = System.Reactive.Concurrency;
using RxD = System.Reactive.Disposables;

namespace UniRx
{
    public static partial class Observable
    {
        // ---- factories ----

        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);
        public static IObservable<T> Return<T>(T value) => Rx.Return(value, RxC.Scheduler.Immediate);
        public static IObservable<Unit> ReturnUnit() => Return(Unit.Default);
        public static IObservable<T> Empty<T>() => Rx.Empty<T>(RxC.Scheduler.Immediate);
        public static IObservable<T> Never<T>() => Rx.Never<T>();
        public static IObservable<T> Throw<T>(Exception error) => Rx.Throw<T>(error, RxC.Scheduler.Immediate);

        /// <summary>Runs the action at once on a pool thread; emits Unit when it is done.</summary>
        public static IObservable<Unit> Start(Action action) => Rx.Select(Rx.Start(action), _ => Unit.Default);

        /// <summary>Runs the function at once on a pool thread; emits its result.</summary>
        public static IObservable<T> Start<T>(Func<T> function) => Rx.Start(function);

        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, MainThreadScheduler.Instance);
        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period) => Rx.Timer(dueTime, period, MainThreadScheduler.Instance);
        public static IObservable<long> Timer(DateTimeOffset dueTime, TimeSpan period) => Rx.Timer(dueTime, period, MainThreadScheduler.Instance);
        public static IObservable<long> Interval(TimeSpan period) => Rx.Interval(period, MainThreadScheduler.Instance);

        /// <summary>Emits the values of the enumerable synchronously on subscribe.</summary>
        public static IObservable<T> ToObservable<T>(this IEnumerable<T> source) => Rx.ToObservable(source, RxC.Scheduler.Immediate);

        // ---- combining ----

        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => Rx.Merge(sources);
        public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources) => Rx.Merge(sources);
        public static IObservable<T> Merge<T>(this IObservable<IObservable<T>> sources) => Rx.Merge(sources);
        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds) =>
            Rx.Merge(new[] { first }.Concat(seconds));

        public static IObservable<T> Concat<T>(this IObservable<T> first, params IObservable<T>[] seconds) =>
            Rx.Concat(new[] { first }.Concat(seconds));

        public static IObservable<T> Switch<T>(this IObservable<IObservable<T>> sources) => Rx.Switch(sources);

        public static IObservable<IList<T>> Zip<T>(params IObservable<T>[] sources) => Rx.Zip(sources);
        public static IObservable<IList<T>> Zip<T>(this IEnumerable<IObservable<T>> sources) => Rx.Zip(sources);
        public static IObservable<TR> Zip<T1, T2, TR>(this IObservable<T1> source1, IObservable<T2> source2, Func<T1, T2, TR> selector) =>
            Rx.Zip(source1, source2, selector);
        public static IObservable<TR> Zip<T1, T2, T3, TR>(this IObservable<T1> source1, IObservable<T2> source2, IObservable<T3> source3,
            Func<T1, T2, T3, TR> selector) =>
            Rx.Zip(source1, source2, source3, selector);

        public static IObservable<IList<T>> CombineLatest<T>(params IObservable<T>[] sources) => Rx.CombineLatest(sources);
        public static IObservable<TR> CombineLatest<T1, T2, TR>(this IObservable<T1> source1, IObservable<T2> source2,
            Func<T1, T2, TR> selector) =>
            Rx.CombineLatest(source1, source2, selector);
        public static IObservable<TR> CombineLatest<T1, T2, T3, TR>(this IObservable<T1> source1, IObservable<T2> source2,
            IObservable<T3> source3, Func<T1, T2, T3, TR> selector) =>
            Rx.CombineLatest(source1, source2, source3, selector);
        public static IObservable<TR> CombineLatest<T1, T2, T3, T4, TR>(this IObservable<T1> source1, IObservable<T2> source2,
            IObservable<T3> source3, IObservable<T4> source4, Func<T1, T2, T3, T4, TR> selector) =>
            Rx.CombineLatest(source1, source2, source3, source4, selector);
        public static IObservable<TR> CombineLatest<T1, T2, T3, T4, T5, TR>(this IObservable<T1> source1, IObservable<T2> source2,
            IObservable<T3> source3, IObservable<T4> source4, IObservable<T5> source5, Func<T1, T2, T3, T4, T5, TR> selector) =>
            Rx.CombineLatest(source1, source2, source3, source4, source5, selector);

        /// <summary>When every source has completed, emits the last value of each (default where a source had none), in order.</summary>
        public static IObservable<T[]> WhenAll<T>(this IEnumerable<IObservable<T>> sources) =>
            Rx.Create<T[]>(observer =>
            {
                var list = sources.ToArray();
                if (list.Length == 0)
                {
                    observer.OnNext(new T[0]);
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
                var gate = new object();
                var values = new T[list.Length];
                var remaining = list.Length;
                var subscriptions = new CompositeDisposable();
                for (var i = 0; i < list.Length; i++)
                {
                    var index = i;
                    subscriptions.Add(list[i].Subscribe(
                        x => { lock (gate) values[index] = x; },
                        observer.OnError,
                        () =>
                        {
                            bool last;
                            lock (gate) last = --remaining == 0;
                            if (!last) return;
                            observer.OnNext(values);
                            observer.OnCompleted();
                        }));
                }
                return subscriptions;
            });

        /// <summary>Emits Unit once every source has completed.</summary>
        public static IObservable<Unit> WhenAll(this IEnumerable<IObservable<Unit>> sources) =>
            Rx.Select(WhenAll<Unit>(sources), _ => Unit.Default);

        /// <summary>
        /// When the source completes, continues with selector(its last value); a source that completed
        /// without a value completes the result without continuing.
        /// </summary>
        public static IObservable<TR> ContinueWith<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) =>
            Rx.Create<TR>(observer =>
            {
                var next = new RxD.SingleAssignmentDisposable();
                var seen = false;
                var last = default(T);
                var first = source.Subscribe(
                    x => { seen = true; last = x; },
                    observer.OnError,
                    () =>
                    {
                        if (!seen) { observer.OnCompleted(); return; }
                        IObservable<TR> continuation;
                        try { continuation = selector(last); }
                        catch (Exception e) { observer.OnError(e); return; }
                        next.Disposable = continuation.Subscribe(observer);
                    });
                return StableCompositeDisposable.Create(first, next);
            });

        /// <summary>When the source completes with a value, continues with other (see the selector form).</summary>
        public static IObservable<TR> ContinueWith<T, TR>(this IObservable<T> source, IObservable<TR> other) =>
            ContinueWith(source, (T _) => other);

        // ---- projecting and filtering ----

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, int, TR> selector) => Rx.Select(source, selector);
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) =>
            Rx.SelectMany(source, selector);
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IEnumerable<TR>> selector) =>
            Rx.SelectMany(source, selector);

        /// <summary>UniRx's two-type-argument form: source.Cast&lt;TSource, TResult&gt;().</summary>
        public static IObservable<TResult> Cast<TSource, TResult>(this IObservable<TSource> source) =>
            Rx.Select(source, x => (TResult)(object)x);

        /// <summary>As Cast&lt;TSource, TResult&gt;(); the argument (often null) only names TResult.</summary>
        public static IObservable<TResult> Cast<TSource, TResult>(this IObservable<TSource> source, TResult witness) =>
            Cast<TSource, TResult>(source);

        /// <summary>UniRx's two-type-argument form: source.OfType&lt;TSource, TResult&gt;().</summary>
        public static IObservable<TResult> OfType<TSource, TResult>(this IObservable<TSource> source) =>
            Rx.Select(Rx.Where(source, x => x is TResult), x => (TResult)(object)x);

        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);
        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.TakeWhile(source, predicate);
        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => Rx.TakeUntil(source, other);
        public static IObservable<T> Distinct<T>(this IObservable<T> source) => Rx.Distinct(source);
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Rx.DistinctUntilChanged(source);
        public static IObservable<T> DefaultIfEmpty<T>(this IObservable<T> source, T defaultValue) => Rx.DefaultIfEmpty(source, defaultValue);

        public static IObservable<T> Scan<T>(this IObservable<T> source, Func<T, T, T> accumulator) => Rx.Scan(source, accumulator);
        public static IObservable<TAcc> Aggregate<T, TAcc>(this IObservable<T> source, TAcc seed, Func<TAcc, T, TAcc> accumulator) =>
            Rx.Aggregate(source, seed, accumulator);
        public static IObservable<T[]> ToArray<T>(this IObservable<T> source) => Rx.ToArray(source);
        public static IObservable<IList<T>> ToList<T>(this IObservable<T> source) => Rx.ToList(source);

        // First/Single and their OrDefault forms do not block: they return an observable of the one value.
        public static IObservable<T> First<T>(this IObservable<T> source) => Rx.FirstAsync(source);
        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.FirstAsync(source, predicate);
        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source) => Rx.FirstOrDefaultAsync(source);
        public static IObservable<T> Single<T>(this IObservable<T> source) => Rx.SingleAsync(source);
        public static IObservable<T> SingleOrDefault<T>(this IObservable<T> source) => Rx.SingleOrDefaultAsync(source);

        /// <summary>Blocks until the source completes and returns its last value.</summary>
        public static T Wait<T>(this IObservable<T> source) => Rx.Wait(source);

        /// <summary>As Wait(), throwing TimeoutException when no notification comes within the timeout.</summary>
        public static T Wait<T>(this IObservable<T> source, TimeSpan timeout) =>
            Rx.Wait(Rx.Timeout(source, timeout, RxC.Scheduler.Default));

        // ---- side effects ----

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);

        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted) => Rx.Do(source, _ => { }, onCompleted);
        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError) => Rx.Do(source, _ => { }, onError);

        /// <summary>Runs the action before the completion or the error is passed on.</summary>
        public static IObservable<T> DoOnTerminate<T>(this IObservable<T> source, Action onTerminate) =>
            Rx.Do(source, _ => { }, _ => onTerminate(), onTerminate);

        /// <summary>Runs the action on each subscription, before subscribing to the source.</summary>
        public static IObservable<T> DoOnSubscribe<T>(this IObservable<T> source, Action onSubscribe) =>
            Rx.Defer(() => { onSubscribe(); return source; });

        /// <summary>Runs the action when the subscription is disposed before the source has completed or failed.</summary>
        public static IObservable<T> DoOnCancel<T>(this IObservable<T> source, Action onCancel) =>
            Rx.Create<T>(observer =>
            {
                var gate = new object();
                var terminated = false;
                var subscription = source.Subscribe(
                    observer.OnNext,
                    e => { lock (gate) terminated = true; observer.OnError(e); },
                    () => { lock (gate) terminated = true; observer.OnCompleted(); });
                return Disposable.Create(() =>
                {
                    bool cancelled;
                    lock (gate) cancelled = !terminated;
                    subscription.Dispose();
                    if (cancelled) onCancel();
                });
            });

        // ---- errors ----

        public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler)
            where TException : Exception =>
            Rx.Catch(source, errorHandler);

        /// <summary>Turns any error into completion.</summary>
        public static IObservable<T> CatchIgnore<T>(this IObservable<T> source) => Rx.Catch(source, Rx.Empty<T>());

        /// <summary>Turns an error of type TException into completion after running the action; other errors pass.</summary>
        public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> errorAction)
            where TException : Exception =>
            Rx.Catch<T, TException>(source, e => { errorAction(e); return Rx.Empty<T>(); });

        /// <summary>Resubscribes to the source after every error.</summary>
        public static IObservable<T> OnErrorRetry<T>(this IObservable<T> source) => Rx.Retry(source);

        // ---- sharing ----

        public static IConnectableObservable<T> Publish<T>(this IObservable<T> source) => new ConnectableObservable<T>(Rx.Publish(source));

        // ---- time (main thread by default) ----

        /// <summary>Emits a value once dueTime passes without a newer one; delivered on the main thread.</summary>
        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime) =>
            Rx.Throttle(source, dueTime, MainThreadScheduler.Instance);

        /// <summary>Passes a value, then drops the values of the following dueTime (on the source's thread).</summary>
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime) =>
            Rx.Defer(() =>
            {
                var gate = new object();
                var clock = Stopwatch.StartNew();
                var openAt = TimeSpan.Zero;
                return Rx.Where(source, _ =>
                {
                    lock (gate)
                    {
                        var now = clock.Elapsed;
                        if (now < openAt) return false;
                        openAt = now + dueTime;
                        return true;
                    }
                });
            });

        /// <summary>Fails with TimeoutException (on the main thread) when dueTime passes without a notification.</summary>
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) =>
            Rx.Timeout(source, dueTime, MainThreadScheduler.Instance);

        /// <summary>Emits the latest value once per interval, on the main thread.</summary>
        public static IObservable<T> Sample<T>(this IObservable<T> source, TimeSpan interval) =>
            Rx.Sample(source, interval, MainThreadScheduler.Instance);

        /// <summary>Emits the values of each timeSpan as a list, on the main thread.</summary>
        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, TimeSpan timeSpan) =>
            Rx.Buffer(source, timeSpan, MainThreadScheduler.Instance);

        // ---- reactive properties ----

        /// <summary>A settable property that follows the source (subscribed at once); no value until the source emits.</summary>
        public static ReactiveProperty<T> ToReactiveProperty<T>(this IObservable<T> source) => new ReactiveProperty<T>(source);

        /// <summary>A settable property that starts at initialValue and follows the source (subscribed at once).</summary>
        public static ReactiveProperty<T> ToReactiveProperty<T>(this IObservable<T> source, T initialValue) =>
            new ReactiveProperty<T>(source, initialValue);

        /// <summary>As ToReactiveProperty(), typed read-only.</summary>
        public static IReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source) => new ReactiveProperty<T>(source);
    }
}
