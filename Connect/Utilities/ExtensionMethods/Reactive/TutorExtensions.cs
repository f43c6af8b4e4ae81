using System;
using System.Collections.Generic;
using UniRx;

namespace Connect.Utilities.ExtensionMethods.Reactive
{
    public static class TutorExtensions
    {
        /// <summary>Observable.Zip of this one source: each value as a list of one.</summary>
        public static IObservable<IList<T>> Zip<T>(this IObservable<T> @this)
        {
            return Observable.Zip(@this);
        }

        /// <summary>Runs the action with the first value only; every value is passed on.</summary>
        public static IObservable<T> DoOnFirst<T>(this IObservable<T> @this, Action<T> action)
        {
            return Observable.Create<T>(observer =>
            {
                // The flag lives per subscription, so every subscriber triggers the action once,
                // before its first value is passed on.
                var isFirst = true;
                return @this.Subscribe(
                    value =>
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            action(value);
                        }
                        observer.OnNext(value);
                    },
                    observer.OnError,
                    observer.OnCompleted);
            });
        }
    }
}
