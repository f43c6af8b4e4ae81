/*
 * Wraps a Queue and announces each item through a subject after it is enqueued or dequeued;
 * subscribers get only later events.
 */
using System.Collections.Generic;
using Connect.Utilities.Assertions;
using UniRx;

namespace Connect.Utilities.Collections
{
    public class ReactiveQueue<T>
    {
        private readonly Queue<T> _impl = new Queue<T>();

        private readonly Subject<T> _enqueueSubject = new Subject<T>();
        private readonly Subject<T> _dequeueSubject = new Subject<T>();

        public void Enqueue(T item)
        {
            _impl.Enqueue(item);
            _enqueueSubject.OnNext(item);
        }

        public T Dequeue()
        {
            // Dequeue on an empty queue fails through Assert, throwing InvalidOperationException
            // with the caller's location before the queue is touched.
            Assert.That(_impl.Count > 0);
            var item = _impl.Dequeue();
            _dequeueSubject.OnNext(item);
            return item;
        }

        public IObservable<T> ObserveEnqueue()
        {
            return _enqueueSubject;
        }

        public IObservable<T> ObserveDequeue()
        {
            return _dequeueSubject;
        }
    }
}
