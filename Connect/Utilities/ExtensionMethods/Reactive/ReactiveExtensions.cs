using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;

namespace Connect.Utilities.ExtensionMethods.Reactive
{
    public static class Extensions
    {
        /// <summary>The value as an observable that emits it once and completes.</summary>
        public static IObservable<T> YieldObservable<T>(this T @this)
        {
            return Observable.Return(@this);
        }

        /// <summary>The entries the dictionary holds now, then every entry added or replaced later.</summary>
        public static IObservable<KeyValuePair<TKey, TValue>> CurrentAndFutureValues<TKey, TValue>(this ReactiveDictionary<TKey, TValue> @this)
        {
            // The snapshot is taken when this method is called, not on subscription, so entries
            // added in between are missed. Replacements are watched from subscription, adds only
            // after the snapshot is emitted, and removals never appear.
            return @this.ToArray().ToObservable()
                .Concat(@this.ObserveAdd().Select(e => new KeyValuePair<TKey, TValue>(e.Key, e.Value)))
                .Merge(@this.ObserveReplace().Select(e => new KeyValuePair<TKey, TValue>(e.Key, e.NewValue)));
        }

        /// <summary>Runs the action with the last value when the source completes, then completes.</summary>
        public static IObservable<T> DoOnLast<T>(this IObservable<T> @this, Action<T> action)
        {
            return Observable.Create<T>(observer =>
            {
                var hasLast = false;
                var last = default(T);
                return @this.Subscribe(
                    value =>
                    {
                        hasLast = true;
                        last = value;
                        observer.OnNext(value);
                    },
                    observer.OnError,
                    () =>
                    {
                        // This never runs for a source that completes without values, nor on
                        // error. It runs before completion is passed on.
                        if (hasLast) action(last);
                        observer.OnCompleted();
                    });
            });
        }
    }
}
