/*
 * Adds reactive extension methods over UniRx observables, reactive collections, properties and
 * commands. Most methods build a new pipeline from existing UniRx operators, with per-subscription
 * state created inside Observable.Create so separate subscribers do not share counters or cached
 * keys. Several helpers subscribe eagerly at call time rather than on subscription:
 * ToReactiveCollection, Cast, ToSubject, the ToReplaySubject overloads, WasActiveWithin and the
 * WithSubscription overloads. Some of these drop the subscription handle, so their sources keep
 * feeding them until the source ends. ContinueWith underlies CompleteAsUnit, and MakeObservable
 * underlies CurrentAndFutureValues and every Split overload.
 */
#pragma warning disable 649
#undef REACTIVE_UI
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Connect.Utilities.ExtensionMethods.Reactive
{
public static class ExtensionMethods
{
    public static IObservable<bool> And(this IObservable<bool> @this, IObservable<bool> other)
    {
        return ObservableUtils.AllTrue(@this, other);
    }

    // True if any elements in the sequence match predicate
    // Useful for cases where `elements.Any().Where(elem1 => predicate(elem1))`
    // causes a problem with function closure at compile time 
    public static IObservable<bool> Any<T>(
        this IObservable<T> @this, Func<T, bool> predicate)
    {
        // Aggregate emits once, when the source completes, so the result only arrives at
        // completion. A true total passes TakeWhile and is emitted. A false total is filtered out
        // and replaced by DefaultIfEmpty(false). An empty source also yields false.
        return @this
            .Aggregate(false, (hasAny, value) => hasAny || predicate(value))
            .TakeWhile(hasAny => hasAny)
            .DefaultIfEmpty(false);
    }

    /// <summary>
    /// Holds a cached key for DistinctUntilChangedBy. HasValue lets the first element through even
    /// when its key equals default(TP).
    /// </summary>
    class Wrapper<T>
    {
        public bool HasValue;
        public T Value;
    }

    public static IObservable<TR> ContinueWith<T, TR>(
        this IObservable<T> @this,
        Func<IObservable<TR>> continuationSelector)
    {
        // Source values are ignored and errors are forwarded. On completion the continuation is
        // built and subscribed. Both subscriptions share one CompositeDisposable, so disposing the
        // result stops whichever stage is running.
        return Observable.Create<TR>(observer =>
        {
            var d = new CompositeDisposable();
            @this.Subscribe(
                _ =>
                { },
                observer.OnError,
                () =>
                {
                    continuationSelector().Subscribe(observer).AddTo(d);
                }
            ).AddTo(d);
            return d;
        });
    }

    public static IObservable<Unit> CompleteAsUnit<T>(this IObservable<T> @this)
    {
        // Emits no values; subscribers see only the source's completion or error.
        return @this.ContinueWith(() => Observable.Empty<Unit>());
    }

    public static IObservable<bool> FirstTrue(this IObservable<bool> @this)
    {
        // First raises an error if the source completes without a true value; FirstFalse behaves
        // the same way for false.
        return @this.First(x => x);
    }

    public static IObservable<bool> FirstFalse(this IObservable<bool> @this)
    {
        return @this.First(x => x == false);
    }

    public static IObservable<T> Min<T>(this IObservable<T> @this)
    {
        // Scan emits the running minimum after every element, not just at completion. For 5, 3, 4
        // it emits 5, 3, 3; Max on the same input emits 5, 5, 5.
        return @this.Scan((acc, val) => Comparer<T>.Default.Compare(acc, val) > 0 ? val : acc);
    }

    public static IObservable<T> Max<T>(this IObservable<T> @this)
    {
        return @this.Scan((acc, val) => Comparer<T>.Default.Compare(acc, val) < 0 ? val : acc);
    }

    /// <summary>
    /// Gets the count of each value emitted by the observable sequence
    /// </summary>
    public static IObservable<int> Count<T>(this IObservable<T> @this)
    {
        return Observable.Create<int>(observer =>
        {
            // The counter lives inside Create, so each subscriber counts from zero independently.
            int count = 0;
            // Return(0) makes the count start at 0 before any element. For three source values the
            // output is 0, 1, 2, 3.
            return Observable.Return(0).Merge(
                @this.Select(_ => ++count)).Subscribe(observer);
        });
    }

    public static IObservable<T> DistinctUntilChangedBy<T, TP>(
        this IObservable<T> @this, Func<T, TP> propertySelector)
    {
        return Observable.Create<T>(observer =>
        {
            // Created per subscription, so concurrent subscribers track their last key separately.
            Wrapper<TP> curValue = new Wrapper<TP>()
            {
                HasValue = false
            };

            return @this.Where(x =>
            {
                var newValue = propertySelector(x);
                // With keys 1, 1, 2, 1 this passes the first, third and fourth elements; only
                // consecutive repeats are dropped.
                if (!curValue.HasValue || !EqualityComparer<TP>.Default.Equals(curValue.Value, newValue))
                {
                    curValue.HasValue = true;
                    curValue.Value = newValue;

                    return true;
                }

                return false;
            }).Subscribe(observer);
        });
    }

    public static IObservable<T> MakeObservable<T>(this IEnumerable<T> collection)
    {
        return Observable.Create<T>(observer =>
        {
            // A null collection acts as empty, so the result just completes.
            foreach (var item in collection ?? Enumerable.Empty<T>())
            {
                observer.OnNext(item);
            }

            observer.OnCompleted();

            // Items are pushed synchronously during Subscribe, so disposing the returned handle
            // cannot interrupt the loop.
            return Disposable.Empty;
        });
    }

    public static IObservable<T> Flatten<T>(this IObservable<IObservable<T>> @this)
    {
        // Inner sequences are merged, not switched, so their values interleave and older inners
        // keep emitting.
        return @this.SelectMany(x => x);
    }

    public static IObservable<bool> Is<T>(this IObservable<T> @this, T value)
    {
        // Uses EqualityComparer<T>.Default, so types with overridden Equals compare by value.
        return @this.Select(x => EqualityComparer<T>.Default.Equals(x, value));
    }

    public static IObservable<bool> IsNot<T>(this IObservable<T> @this, T value)
    {
        return @this.Select(x => !EqualityComparer<T>.Default.Equals(x, value));
    }

    public static IObservable<bool> IsFalse(this IObservable<bool> @this)
    {
        return @this.Select(x => x == false);
    }

    public static IObservable<bool> IsNull<T>(this IObservable<T> @this)
        where T : class
    {
        return @this.Select(x => x == null);
    }

    public static IObservable<bool> IsNotNull<T>(this IObservable<T> @this)
        where T : class
    {
        return @this.Select(x => x != null);
    }

    public static IObservable<bool> IsNullOrEmpty(this IObservable<string> @this)
    {
        return @this.Select(x => String.IsNullOrEmpty(x));
    }

    public static IObservable<bool> IsNotNullOrEmpty(this IObservable<string> @this)
    {
        return @this.Select(x => !String.IsNullOrEmpty(x));
    }

    public static IObservable<T> Or<T>(
        this IObservable<T> @this,
        Func<IObservable<T>> alternative) where T : class
    {
        // Relies on UniRx's ContinueWith overload that receives the source's value when it
        // completes, so this stage runs only after the source completes.
        return @this.ContinueWith(value =>
        {
            return value == null ? alternative() : Observable.Return(value);
        });
    }

    public static IObservable<bool> Or(this IObservable<bool> @this, IObservable<bool> other)
    {
        // CombineLatest emits nothing until both inputs have produced at least one value; after
        // that, each change re-evaluates a || b.
        return @this.CombineLatest(other, (a, b) => a || b);
    }

    public static IObservable<T> OrderBy<T, TKey>(this IObservable<T> @this, Func<T, TKey> keySelector)
    {
        // ToList buffers every element until completion, so nothing is emitted for a source that
        // never completes. The sorted items are then replayed in order.
        return @this.ToList().ContinueWith(list =>
        {
            return list.OrderBy(keySelector).ToObservable();
        });
    }

    public static IObservable<T> OrderByDescending<T, TKey>(this IObservable<T> @this, Func<T, TKey> keySelector)
    {
        return @this.ToList().ContinueWith(list =>
        {
            return list.OrderByDescending(keySelector).ToObservable();
        });
    }

    public static ReactiveCollection<T> ToReactiveCollection<T>(this IObservable<T> @this)
    {
        var result = new ReactiveCollection<T>();
        // The subscription handle is discarded, so the collection keeps growing for as long as the
        // source emits.
        @this.Subscribe(result.Add);
        return result;
    }

    public static IObservable<T> CurrentAndFutureValues<T>(this IReadOnlyReactiveCollection<T> @this)
    {
        // Existing items are snapshotted at subscription time, followed by later additions.
        // Removals, moves and replacements are not reflected.
        return @this.MakeObservable().Merge(@this.ObserveAdd().Select(a => a.Value));
    }

    public static IObservable<CollectionAddEvent<T>> CurrentAndFutureValuesWithIndex<T>(this IReadOnlyReactiveCollection<T> @this)
    {
        return Observable.Create<CollectionAddEvent<T>>(observer =>
        {
            // Emits the current items with indices 0 to Count-1 synchronously. Later items arrive
            // with the index carried by each add event.
            for (int i = 0; i < @this.Count; i++)
            {
                observer.OnNext(new CollectionAddEvent<T>(i, @this[i]));
            }

            return @this.ObserveAdd().Subscribe(observer);
        });
    }

    public static IDisposable Subscribe<T>(
        this IReadOnlyReactiveCollection<T> @this, Action<T> onAdd, Action<T> onRemove)
    {
        // onAdd runs over the current items immediately at call time, not when anything
        // subscribes. The returned handle covers only later adds and removes; moves, replacements
        // and resets are not reported.
        @this.ForEach(onAdd);
        var disposable = new CompositeDisposable();
        disposable.Add(@this.ObserveAdd().Subscribe(x => onAdd(x.Value)));
        disposable.Add(@this.ObserveRemove().Subscribe(x => onRemove(x.Value)));
        return disposable;
    }

    // When dealing with mixed types it's sometimes helpful to convert to base
    // collection so that you can use Zip/CombineLatest
    public static IReadOnlyReactiveCollection<TBase> Cast<T, TBase >(
        this IReadOnlyReactiveCollection<T> @this)
        where T : TBase
    {
        // Mirrors adds and removes into a new collection through the Subscribe overload above.
        // Remove on the mirror takes out a matching element, not one at a fixed index. The
        // mirror's subscriptions are never disposed.
        var result = new ReactiveCollection<TBase>();

        @this.Subscribe(
            added =>
            {
                result.Add(added);
            },
            removed =>
            {
                result.Remove(removed);
            });

        return result;
    }

    // Observes the current last value in the list
    public static IReadOnlyReactiveProperty<T> ObserveLast<T>(this IReadOnlyReactiveCollection<T> @this)
    {
        // ReturnUnit provides an initial emission so the property starts at the current last item.
        // Every structural change then recomputes LastOrDefault, which yields default(T) when the
        // list is empty.
        return Observable.Merge(
                Observable.ReturnUnit(),
                @this.ObserveAdd().SelectUnit(),
                @this.ObserveRemove().SelectUnit(),
                @this.ObserveMove().SelectUnit(),
                @this.ObserveReplace().SelectUnit(),
                @this.ObserveReset())
            .Select(a => @this.LastOrDefault())
            .ToReactiveProperty();
    }

    public static IReadOnlyReactiveProperty<T[]> AsReactiveArray<T>(
        this IReadOnlyReactiveCollection<T> @this)
    {
        // The initial value is a snapshot taken now. Each later change produces a fresh array
        // copy, so consumers never see the live collection.
        return
            Observable.Merge(
                @this.ObserveAdd().SelectUnit(),
                @this.ObserveRemove().SelectUnit(),
                @this.ObserveMove().SelectUnit(),
                @this.ObserveReplace().SelectUnit(),
                @this.ObserveReset())
                .Select(a => @this.ToArray())
                .ToReactiveProperty(@this.ToArray());
    }

    // Add a method to execute when the command is executed
    // The reason to do this, would be to see who is subscribing to
    // the observable and more easily track it down in the debugger
    public static ReactiveCommand WithSubscription(
        this ReactiveCommand command, Action action)
    {
        // The subscription handle is dropped, so the action stays attached for the command's
        // lifetime.
        command.Subscribe(() => action());
        return command;
    }

    public static ReactiveCommand<T> WithSubscription<T>(
        this ReactiveCommand<T> command, Action<T> action)
    {
        command.Subscribe(action);
        return command;
    }

    public static IDisposable Subscribe<T>(
        this IObservable<T> @this, IReactiveProperty<T> property)
    {
        // Assigns each value to the property; the returned handle ends the forwarding.
        return @this.Subscribe(x => property.Value = x);
    }

    public static void ToggleValue(this ReactiveProperty<bool> @this)
    {
        @this.Value = !@this.Value;
    }

    public static ReactiveProperty<T> ToForcedUpdateReactiveProperty<T>(
        this IObservable<T> @this, T defaultValue = default(T))
    {
        var property = new ReactiveProperty<T>(defaultValue);
        // SetValueAndForceNotify notifies even when the new value equals the current one, so
        // repeated identical values still reach subscribers.
        @this.Subscribe(x => property.SetValueAndForceNotify(x));
        return property;
    }

    // Projects the reference values of the given observable when they are not null
    public static IObservable<TR> SelectOrNull<T, TR>(
        this IObservable<T> @this, Func<T, TR> selectFunc)
        where T : class
        where TR : class
    {
        // Null inputs pass through as null and selectFunc is called only on non-null values.
        return @this.Select(x => x == null ? null : selectFunc(x));
    }

    public static IObservable<TR> SelectManyOrNull<T, TR>(
        this IObservable<T> @this, Func<T, IObservable<TR>> selectFunc)
        where T : class where TR : class
    {
        // A null input becomes a single null output. SelectManyOrNone below skips null inputs
        // entirely; for non-nullable value types its null test is never true.
        return @this.SelectMany(x => x == null ? Observable.Return<TR>(null) : selectFunc(x));
    }

    public static IObservable<TR> SelectManyOrNone<T, TR>(
        this IObservable<T> @this, Func<T, IObservable<TR>> selectFunc)
    {
        return @this.SelectMany(x => x == null ? Observable.Empty<TR>() : selectFunc(x));
    }

    public static IObservable<T> SelectValue<T>(
        this IObservable<Nullable<T>> @this) where T : struct
    {
        // Drops empty nullables and unwraps the rest.
        return @this.Where(x => x.HasValue)
            .Select(x => x.Value);
    }

    public static IObservable<TR> SelectValue<T, TR>(
        this IObservable<T> @this, Func<T, Nullable<TR>> nullableSelectFunc) where TR : struct
    {
        return @this.Select(nullableSelectFunc).SelectValue();
    }

    public static IObservable<TR[]> SelectEach<T, TR>(
        this IObservable<T[]> @this, Func<T, TR> selectFunc)
    {
        // The array and list overloads build a new collection eagerly for each emission.
        return @this.Select(arr => arr.Select(selectFunc).ToArray());
    }

    public static IObservable<List<TR>> SelectEach<T, TR>(
        this IObservable<List<T>> @this, Func<T, TR> selectFunc)
    {
        return @this.Select(list => list.Select(selectFunc).ToList());
    }

    public static IObservable<IEnumerable<TR>> SelectEach<T, TR>(
        this IObservable<IEnumerable<T>> @this, Func<T, TR> selectFunc)
    {
        // This overload stays lazy, so selectFunc runs each time a consumer enumerates the emitted
        // sequence.
        return @this.Select(items => items.Select(selectFunc));
    }

    // Converting null to empty string is useful since
    // the null warning sign in the inspector obfuscates other warnings
    // this can be caused by things like property mismatchs in yaml
    public static IObservable<string> SelectNullToEmptyString(this IObservable<string> @this)
    {
        return @this.Select(x => x ?? "");
    }

    public static IObservable<Unit> SelectUnit<T>(this IObservable<T> @this)
    {
        return @this.Select(_ => Unit.Default);
    }

    // Zip that doesn't throw away unpaired elements
    // Similar to CombineLatest except that the second
    // param is a function from T1 instead of a pre-existing observable
    public static IObservable<Tuple<T1, T2>> SelectTuple<T1, T2>(
        this IObservable<T1> @this,
        Func<T1, IObservable<T2>> func)
    {
        // Each item1 is paired with every value its inner sequence emits, and inner sequences from
        // different items interleave.
        return @this.SelectMany(item1 =>
        {
            return func(item1).Select(item2 => new Tuple<T1, T2>(item1, item2));
        });
    }

    public static IObservable<Tuple<T1, T2, T3>> SelectTuple<T1, T2, T3>(
        this IObservable<T1> @this,
        Func<T1, IObservable<T2>> func2,
        Func<T1, IObservable<T3>> func3)
    {
        return @this.SelectMany(item1 =>
        {
            // CombineLatest pairs the latest value from each inner sequence. A tuple appears only
            // after both inners have emitted once.
            return func2(item1).CombineLatest(
                func3(item1), (item2, item3) => new Tuple<T1, T2, T3>(item1, item2, item3));
        });
    }

    public static IObservable<Tuple<T1, T2, T3, T4>> SelectTuple<T1, T2, T3, T4>(
        this IObservable<T1> @this,
        Func<T1, IObservable<T2>> func2,
        Func<T1, IObservable<T3>> func3,
        Func<T1, IObservable<T4>> func4)
    {
        return @this.SelectMany(item1 =>
        {
            // Zip pairs values by position, so the n-th tuple waits for the n-th value from all
            // three inners.
            return func2(item1).Zip(
                func3(item1), func4(item1), (item2, item3, item4) => new Tuple<T1, T2, T3, T4>(item1, item2, item3, item4));
        });
    }

    public static IObservable<T> Split<T>(this IObservable<List<T>> @this)
    {
        // Each list is replayed item by item synchronously through MakeObservable; a null list
        // contributes nothing.
        return @this.SelectMany(list => list.MakeObservable());
    }

    public static IObservable<T> Split<T>(this IObservable<IList<T>> @this)
    {
        return @this.SelectMany(list => list.MakeObservable());
    }

    public static IObservable<T> Split<T>(this IObservable<IEnumerable<T>> @this)
    {
        return @this.SelectMany(list => list.MakeObservable());
    }

    public static IObservable<T> Split<T>(this IObservable<T[]> @this)
    {
        return @this.SelectMany(list => list.MakeObservable());
    }

    public static Subject<T> ToSubject<T>(this IObservable<T> @this)
    {
        var subject = new Subject<T>();
        // Subscribes immediately, so values emitted before anyone subscribes to the subject are
        // lost.
        @this.Subscribe(subject);
        return subject;
    }

    public static ReplaySubject<T> ToReplaySubject<T>(this IObservable<T> @this, bool keepAlive = true)
    {
        var subject = new ReplaySubject<T>();

        // With keepAlive, only OnNext is forwarded, so the source's completion or error never
        // closes the subject and it keeps accepting values.
        if (keepAlive)
        {
            @this.Subscribe(subject.OnNext);
        }
        else
        {
            @this.Subscribe(subject);
        }
        return subject;
    }

    public static ReplaySubject<T> ToReplaySubject<T>(this IObservable<T> @this, int bufferSize, bool keepAlive = true)
    {
        // bufferSize limits how many past values are replayed to late subscribers.
        var subject = new ReplaySubject<T>(bufferSize);

        if (keepAlive)
        {
            @this.Subscribe(subject.OnNext);
        }
        else
        {
            @this.Subscribe(subject);
        }
        return subject;
    }

    public static AsyncSubject<T> ToAsyncSubject<T>(this IObservable<T> @this)
    {
        var subject = new AsyncSubject<T>();
        // The subject emits only the source's last value, after completion, including to
        // subscribers that arrive later.
        @this.Subscribe(subject);
        return subject;
    }

    public static void OnNext<A, B>(this IObserver<Tuple<A, B>> @this, A a, B b)
    {
        @this.OnNext(new Tuple<A, B>(a, b));
    }

    public static IDisposable Subscribe<T>(
        this IObservable<T> @this, Action action)
    {
        // The emitted value is discarded and only the side effect runs.
        return @this.Subscribe(_ => action());
    }

    public static IDisposable SubscribeToUI<T>(
        this IObservable<T> @this, Action<T> onNext)
    {
        // Forwards straight to Subscribe without changing the scheduler; the other SubscribeToUI
        // overloads and SubscribeToUIImmediate do the same.
        return @this.Subscribe(onNext);
    }

    public static IDisposable SubscribeToUI<T>(
        this IObservable<T> @this, Action<T> onNext, Action onCompleted)
    {
        return @this.Subscribe(onNext, onCompleted);
    }

    public static IDisposable SubscribeToUI<T>(
        this IObservable<T> @this, IObserver<T> observer)
    {
        return @this.Subscribe(observer);
    }

    public static IDisposable SubscribeToUIImmediate<T>(
        this IObservable<T> @this, Action<T> onNext)
    {
        return @this.Subscribe(onNext);
    }

    public static IObservable<TR> Switch<T, TR>(
        this IObservable<T> @this, Action<SwitchObservable<T, TR>> switchFunc)
    {
        // switchFunc configures one SwitchObservable at call time, and every subscription to the
        // result shares it.
        var switchObservable = new SwitchObservable<T, TR>();
        switchFunc(switchObservable);

        return Observable.Create<TR>(observer =>
        {
            return @this.Subscribe(value =>
            {
                switchObservable.Switch(value, observer);
            });
        });
    }

    // Does the same as Observable.TakeWhile except also
    // emits the first element that stops the TakeWhile
    public static IObservable<T> TakeWhileInclusive<T>(
        this IObservable<T> @this, Func<T, bool> predicate)
    {
        return Observable.Create<T>(
            observer => @this.TakeWhile(x =>
            {
                // Each element is forwarded before the predicate is tested, so the element that
                // fails it is still emitted. For x < 3 on 1, 2, 3, 4 the output is 1, 2, 3,
                // followed by completion.
                observer.OnNext(x);
                return predicate(x);
            }).Subscribe(x => { }, observer.OnError, observer.OnCompleted));
    }

    public static IObservable<TR> Then<T, TR>(this IObservable<T> @this, Func<T, IObservable<TR>> selectFunc)
    {
        return @this.SelectMany(x => selectFunc(x));
    }

    public static IObservable<bool> WasActiveWithin<T>(
        this IObservable<T> @this, TimeSpan throttleDuration)
    {
        // Publish and the immediate Connect make the source hot now, so activity before anyone
        // subscribes to the result is not replayed.
        var o = @this.Publish();
        var immediateBool = o.Select(_ => true);
        var throttledBool = o.Throttle(throttleDuration).Select(_ => false);
        o.Connect();

        // Emits true on activity and false once the source has been quiet for throttleDuration.
        // DistinctUntilChanged collapses repeated true values, so a 1s duration with events at 0s
        // and 0.5s gives true at 0s and false at 1.5s.
        return immediateBool.Merge(throttledBool).DistinctUntilChanged();
    }

    // Add a DateTime.Now every time called 
    // and then project that to a TimeSpan that counts up every tickDuration.TotalSeconds, until the source emits again
    public static IObservable<TimeSpan?> TimeSinceActive<T>(
        this IObservable<T> @this, TimeSpan tickDuration)
    {
        return Observable.Create<TimeSpan?>(observer =>
        {
            // Stays null until the source first emits, so each tick before then reports null.
            DateTime? lastActive = null;

            // Each tick reports the UTC time elapsed since the most recent source value. With 1s
            // ticks after a value at 0s, it reports about 1s, 2s and so on, until the next value
            // resets the base.
            var innerObs = Observable.Interval(tickDuration).Select(
                _ => lastActive == null ? null : new TimeSpan?(System.DateTime.UtcNow.Subtract(lastActive.Value)));

            // Disposing the result stops both the activity tracking and the timer.
            return StableCompositeDisposable.Create(
                @this.Subscribe(_ => lastActive = System.DateTime.UtcNow),
                innerObs.Subscribe(observer));
        });
    }

    // This can be used for cases where we need to do blocking
    // operations in unity. Otherwise a lot of Unity functions require
    // this (i.e. Resources.Load)
    public static T WaitOne<T>(this IObservable<T> @this)
    {
        // Blocks the calling thread until the first value arrives. First raises an error if the
        // source completes empty.
        return @this.First().Wait();
    }

    public static T WaitOne<T>(this IObservable<T> @this, TimeSpan timeout)
    {
        // Same as above, but gives up waiting after the timeout.
        return @this.First().Wait(timeout);
    }

    public static IObservable<bool> WhereTrue(this IObservable<bool> @this)
    {
        return @this.Where(x => x);
    }

    public static IObservable<bool> WhereFalse(this IObservable<bool> @this)
    {
        return @this.Where(x => x == false);
    }

    public static IObservable<T> WhereNull<T>(this IObservable<T> @this)
        where T : class
    {
        return @this.Where(x => x == null);
    }

    public static IObservable<T> WhereNotNull<T>(this IObservable<T> @this)
        where T : class
    {
        return @this.Where(x => x != null);
    }

    public static IObservable<string> WhereNullOrEmpty(this IObservable<string> @this)
    {
        return @this.Where(x => String.IsNullOrEmpty(x));
    }

    public static IObservable<string> WhereNotNullOrEmpty(this IObservable<string> @this)
    {
        return @this.Where(x => !String.IsNullOrEmpty(x));
    }

    public static IObservable<T[]> WhereNotNullOrEmpty<T>(this IObservable<T[]> @this)
    {
        // Checks for null before reading Length, so null arrays are filtered rather than thrown
        // on; the List overload does the same with Count.
        return @this.Where(x => x != null && x.Length > 0);
    }

    public static IObservable<List<T>> WhereNotNullOrEmpty<T>(this IObservable<List<T>> @this)
    {
        return @this.Where(x => x != null && x.Count > 0);
    }

    public static IObservable<T> FirstNotNull<T>(this IObservable<T> @this)
        where T : class
    {
        // Raises an error through First if the source completes without ever producing a non-null
        // value.
        return @this.WhereNotNull().First();
    }
}
}
#pragma warning restore 649
