// Small replacement of UniRx's API written for this project (not UniRx's code): reactive properties.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
        bool HasValue { get; }
    }

    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        new T Value { get; set; }
    }

    /// <summary>
    /// A value that notifies its subscribers when it changes to an unequal value (EqualityComparer&lt;T&gt;.Default),
    /// and replays its current value to each new subscriber once it has one.
    /// Built from a source, it takes the source's values; the source's completion is ignored and its error is logged.
    /// </summary>
    public class ReactiveProperty<T> : IReactiveProperty<T>, IDisposable
    {
        static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

        readonly object gate = new object();
        IObserver<T>[] observers = Array.Empty<IObserver<T>>();
        T value;
        bool hasValue;
        bool isDisposed;
        IDisposable sourceSubscription;

        public ReactiveProperty() : this(default(T)) { }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
            hasValue = true;
        }

        public ReactiveProperty(IObservable<T> source)
        {
            sourceSubscription = source.Subscribe(new SourceObserver(this));
        }

        public ReactiveProperty(IObservable<T> source, T initialValue)
        {
            value = initialValue;
            hasValue = true;
            sourceSubscription = source.Subscribe(new SourceObserver(this));
        }

        public T Value
        {
            get { lock (gate) return value; }
            set { Set(value, false); }
        }

        /// <summary>True once the property holds a value (always, unless built from a source that has not emitted yet).</summary>
        public bool HasValue { get { lock (gate) return hasValue; } }

        /// <summary>Sets the value and notifies even when it equals the current one.</summary>
        public void SetValueAndForceNotify(T value) { Set(value, true); }

        void Set(T newValue, bool force)
        {
            IObserver<T>[] targets;
            lock (gate)
            {
                if (!force && hasValue && Comparer.Equals(value, newValue)) return;
                value = newValue;
                hasValue = true;
                if (isDisposed) return;
                targets = observers;
            }
            foreach (var observer in targets) observer.OnNext(newValue);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (observer == null) throw new ArgumentNullException(nameof(observer));
            bool disposed, replay;
            T current;
            lock (gate)
            {
                disposed = isDisposed;
                if (!disposed)
                {
                    var grown = new IObserver<T>[observers.Length + 1];
                    observers.CopyTo(grown, 0);
                    grown[observers.Length] = observer;
                    observers = grown;
                }
                replay = hasValue;
                current = value;
            }
            if (disposed)
            {
                observer.OnCompleted();
                return Disposable.Empty;
            }
            var subscription = Disposable.Create(() => Unsubscribe(observer));
            if (replay)
            {
                try { observer.OnNext(current); }
                catch { subscription.Dispose(); throw; }
            }
            return subscription;
        }

        void Unsubscribe(IObserver<T> observer)
        {
            lock (gate)
            {
                var index = Array.IndexOf(observers, observer);
                if (index < 0) return;
                var shrunk = new IObserver<T>[observers.Length - 1];
                Array.Copy(observers, 0, shrunk, 0, index);
                Array.Copy(observers, index + 1, shrunk, index, observers.Length - index - 1);
                observers = shrunk;
            }
        }

        /// <summary>Stops following the source and completes the subscribers.</summary>
        public void Dispose()
        {
            IObserver<T>[] targets;
            lock (gate)
            {
                if (isDisposed) return;
                isDisposed = true;
                targets = observers;
                observers = Array.Empty<IObserver<T>>();
            }
            sourceSubscription?.Dispose();
            foreach (var observer in targets) observer.OnCompleted();
        }

        public override string ToString()
        {
            var current = Value;
            return current == null ? "null" : current.ToString();
        }

        sealed class SourceObserver : IObserver<T>
        {
            readonly ReactiveProperty<T> parent;
            public SourceObserver(ReactiveProperty<T> parent) { this.parent = parent; }
            public void OnNext(T value) { parent.Value = value; }
            public void OnError(Exception error) { UnityEngine.Debug.LogException(error); }
            public void OnCompleted() { }
        }
    }
}
