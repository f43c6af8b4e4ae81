/*
 * Routes a stream of keys to observables registered per key. Case(value).Return(...) fills the
 * case table, and each Switch call drops the subscription to the previous case before subscribing
 * the observer to the new one. Only one case subscription is live at a time, held in current.
 */
using System;
using System.Collections.Generic;
using UniRx;

namespace Connect.Utilities.ExtensionMethods.Reactive
{
    /// <summary>Maps each value of a source to the observable registered for it with Case(value).Return(...);
    /// a new value ends the subscription to the previous case.</summary>
    public class SwitchObservable<T, TR>
    {
        private readonly Dictionary<T, IObservable<TR>> cases = new Dictionary<T, IObservable<TR>>();
        /// <summary>
        /// Starts as an empty disposable, so the first Switch has nothing real to dispose.
        /// </summary>
        private IDisposable current = Disposable.Empty;

        public CaseBuilder Case(T value)
        {
            return new CaseBuilder(this, value);
        }

        public void Switch(T value, IObserver<TR> observer)
        {
            current.Dispose();
            IObservable<TR> result;
            // A value with no case leaves nothing subscribed; OnCompleted of a case is not passed
            // to the observer.
            current = cases.TryGetValue(value, out result)
                ? result.Subscribe(observer.OnNext, observer.OnError)
                : Disposable.Empty;
        }

        public class CaseBuilder
        {
            private readonly SwitchObservable<T, TR> owner;
            private readonly T value;

            internal CaseBuilder(SwitchObservable<T, TR> owner, T value)
            {
                this.owner = owner;
                this.value = value;
            }

            public SwitchObservable<T, TR> Return(IObservable<TR> result)
            {
                // Registering the same value again replaces its earlier case.
                owner.cases[value] = result;
                return owner;
            }

            public SwitchObservable<T, TR> Return(TR result)
            {
                // A constant becomes an observable that emits it once and completes.
                return Return(Observable.Return(result));
            }
        }
    }
}
