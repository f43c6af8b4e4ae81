/*
 * A double-ended queue that publishes its changes. Each add or remove updates the underlying Deque
 * first, then pushes the new count, then an add or remove event naming the value and the end used.
 * The streams are plain subjects, so subscribers see only changes made after they subscribe, with
 * no replay of the current count or contents. Disposing releases only the disposables registered
 * through AddDisposable, such as the mirroring subscriptions created by the deque Select
 * extension.
 */
using System;
using System.Collections.Generic;
using Connect.Utilities.Collections.Interfaces;
using UniRx;

namespace Connect.Utilities.Collections
{
    public class ReactiveDeque<T> : IReactiveDeque<T>
    {
        private readonly Deque<T> _impl;
        private readonly Subject<AddEvent<T>> _observeAdd = new Subject<AddEvent<T>>();
        private readonly Subject<RemoveEvent<T>> _observeRemove = new Subject<RemoveEvent<T>>();
        private readonly Subject<int> _observeCount = new Subject<int>();
        /// <summary>
        /// Created on the first AddDisposable; while it is null, Dispose does nothing.
        /// </summary>
        private CompositeDisposable _disposables;

        public ReactiveDeque()
        {
            _impl = new Deque<T>();
        }

        /// <summary>
        /// No events are raised for the initial items.
        /// </summary>
        public ReactiveDeque(IEnumerable<T> collection)
        {
            _impl = new Deque<T>(collection);
        }

        public void AddToFront(T value)
        {
            // Storage changes before any notification, so handlers that read Count or the indexer
            // see the updated deque. The count event comes before the add event.
            _impl.AddToFront(value);
            _observeCount.OnNext(_impl.Count);
            _observeAdd.OnNext(new AddEvent<T>()
            {
                Value = value,
                AddedToBack = false,
            });
        }

        public T RemoveFromFront()
        {
            // If the underlying removal throws, no event is raised.
            var value = _impl.RemoveFromFront();

            _observeCount.OnNext(_impl.Count);
            _observeRemove.OnNext(new RemoveEvent<T>()
            {
                Value = value,
                RemovedFromBack = false,
            });

            return value;
        }

        public void AddToBack(T value)
        {
            _impl.AddToBack(value);
            _observeCount.OnNext(_impl.Count);
            _observeAdd.OnNext(new AddEvent<T>()
            {
                Value = value,
                AddedToBack = true,
            });
        }

        public T RemoveFromBack()
        {
            var value = _impl.RemoveFromBack();

            _observeCount.OnNext(_impl.Count);
            _observeRemove.OnNext(new RemoveEvent<T>()
            {
                Value = value,
                RemovedFromBack = true,
            });

            return value;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _impl.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _impl.GetEnumerator();
        }

        public int Count => _impl.Count;

        public T this[int index] => _impl[index];

        /// <summary>
        /// Emits the count after each later change only; it does not start with the current count.
        /// </summary>
        public IObservable<int> ObserveCount()
        {
            return _observeCount;
        }

        public IObservable<AddEvent<T>> ObserveAdd()
        {
            return _observeAdd;
        }

        public IObservable<RemoveEvent<T>> ObserveRemove()
        {
            return _observeRemove;
        }

        public void Dispose()
        {
            _disposables?.Dispose();
        }

        /// <summary>
        /// The CompositeDisposable is created lazily, so deques that never own subscriptions
        /// allocate none.
        /// </summary>
        public void AddDisposable(IDisposable disposable)
        {
            if (_disposables == null)
            {
                _disposables = new CompositeDisposable();
            }

            _disposables.Add(disposable);
        }
    }
}
