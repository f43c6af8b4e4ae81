using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;

namespace Connect.Utilities.ExtensionMethods
{
    public static class OrganizerExtensions
    {
        /// <summary>Runs the action with this value and returns the value.</summary>
        public static T Also<T>(this T @this, Action<T> action)
        {
            // The action's side effect runs before the value is passed on, which allows chaining.
            action(@this);
            return @this;
        }

        /// <summary>The sequence with one more item at its end.</summary>
        public static IEnumerable<T> Concat<T>(this IEnumerable<T> @this, T item)
        {
            // The item is appended after every element of the source.
            return Enumerable.Concat(@this, new[] { item });
        }

        public static bool NotNullOrEmpty(this string @this)
        {
            return !string.IsNullOrEmpty(@this);
        }
    }
}

namespace Connect.Utilities.ExtensionMethods.Reactive
{
    /// <summary>A value of a stream together with the value before it.</summary>
    public struct ValueChange<T>
    {
        public ValueChange(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }
        public T NewValue { get; }
    }

    public static class OrganizerReactiveExtensions
    {
        /// <summary>From the second value on, each value paired with the one before it.</summary>
        public static IObservable<ValueChange<T>> ObserveChanges<T>(this IObservable<T> @this)
        {
            // Each subscription keeps its own previous value.
            return Observable.Create<ValueChange<T>>(observer =>
            {
                var hasPrevious = false;
                var previous = default(T);
                return @this.Subscribe(
                    value =>
                    {
                        // The first value is only stored. A source of 1, 2, 3 emits (1,2) and then
                        // (2,3).
                        if (hasPrevious)
                        {
                            observer.OnNext(new ValueChange<T>(previous, value));
                        }
                        hasPrevious = true;
                        previous = value;
                    },
                    observer.OnError,
                    observer.OnCompleted);
            });
        }

        /// <summary>The value under the key now (if there is one) and whenever it is added, replaced or removed (then default).</summary>
        public static IObservable<TValue> LookupReactive<TKey, TValue>(this ReactiveDictionary<TKey, TValue> @this, TKey key)
        {
            return Observable.Create<TValue>(observer =>
            {
                var comparer = EqualityComparer<TKey>.Default;
                // The change subscriptions are set up before the current value is read, so a
                // change made in between is not missed.
                var subscriptions = new CompositeDisposable
                {
                    @this.ObserveAdd().Where(e => comparer.Equals(e.Key, key)).Subscribe(e => observer.OnNext(e.Value)),
                    @this.ObserveReplace().Where(e => comparer.Equals(e.Key, key)).Subscribe(e => observer.OnNext(e.NewValue)),
                    @this.ObserveRemove().Where(e => comparer.Equals(e.Key, key)).Subscribe(_ => observer.OnNext(default(TValue)))
                };

                TValue current;
                // An absent key emits nothing until it is added.
                if (@this.TryGetValue(key, out current))
                {
                    observer.OnNext(current);
                }
                return subscriptions;
            });
        }
    }
}

namespace Connect.Utilities
{
    public static class EnumExtensions
    {
        /// <summary>The next value of the enum, after the last the first.</summary>
        public static T Next<T>(this T @this) where T : struct, Enum
        {
            // Wraps at the ends of the declared values.
            return EnumUtils.Next(@this);
        }

        /// <summary>The previous value of the enum, before the first the last.</summary>
        public static T Previous<T>(this T @this) where T : struct, Enum
        {
            return EnumUtils.Previous(@this);
        }
    }
}
