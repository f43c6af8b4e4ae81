// Small replacement of UniRx's API written for this project (not UniRx's code): subjects, over System.Reactive's.
using System;
using RxSubjects = System.Reactive.Subjects;

namespace UniRx
{
    /// <summary>Both an observer and an observable of the same values.</summary>
    public interface ISubject<T> : IObserver<T>, IObservable<T> { }

    /// <summary>An observable that starts sharing its source on Connect.</summary>
    public interface IConnectableObservable<T> : IObservable<T>
    {
        IDisposable Connect();
    }

    /// <summary>Passes each notification to the current subscribers.</summary>
    public sealed class Subject<T> : ISubject<T>, IDisposable
    {
        readonly RxSubjects.Subject<T> inner = new RxSubjects.Subject<T>();

        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error);
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
        public void Dispose() => inner.Dispose();
    }

    /// <summary>Replays the buffered values (all, or the last bufferSize) to each new subscriber.</summary>
    public sealed class ReplaySubject<T> : ISubject<T>, IDisposable
    {
        readonly RxSubjects.ReplaySubject<T> inner;

        /// <summary>
        /// Only unbounded and count-bounded buffers here; UniRx's ReplaySubject also takes a time
        /// window and a scheduler.
        /// </summary>
        public ReplaySubject() { inner = new RxSubjects.ReplaySubject<T>(); }
        public ReplaySubject(int bufferSize) { inner = new RxSubjects.ReplaySubject<T>(bufferSize); }

        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error);
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
        public void Dispose() => inner.Dispose();
    }

    /// <summary>Emits only the last value, once the source has completed.</summary>
    public sealed class AsyncSubject<T> : ISubject<T>, IDisposable
    {
        readonly RxSubjects.AsyncSubject<T> inner = new RxSubjects.AsyncSubject<T>();

        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error);
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
        public void Dispose() => inner.Dispose();
    }

    sealed class ConnectableObservable<T> : IConnectableObservable<T>
    {
        readonly RxSubjects.IConnectableObservable<T> inner;
        public ConnectableObservable(RxSubjects.IConnectableObservable<T> inner) { this.inner = inner; }
        public IDisposable Connect() => inner.Connect();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
    }
}
