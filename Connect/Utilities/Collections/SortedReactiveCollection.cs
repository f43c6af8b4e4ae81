/*
 * A reactive collection kept in ascending order by a caller-supplied less-than test. Add finds the
 * slot by a linear scan and inserts into an inner ReactiveCollection, whose events are passed
 * straight through. Insert, Move and the index setters could place an item out of order, so they
 * throw NotSupportedException. Removal is allowed because it keeps the remaining order. The order
 * holds only while the less-than function stays consistent for the stored items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;

namespace Connect.Utilities.Collections
{
    public class SortedReactiveCollection<T> : IReactiveCollection<T>
    {
        private readonly IReactiveCollection<T> _collection;
        /// <summary>
        /// Called as lessThan(existing, newItem); true means the existing item sorts before the new
        /// one.
        /// </summary>
        private readonly Func<T, T, bool> _lessThanFunc;

        public SortedReactiveCollection(Func<T, T, bool> lessThanFunc)
        {
            _collection = new ReactiveCollection<T>();
            _lessThanFunc = lessThanFunc;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _collection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(T item)
        {
            // Skips every leading item that is less than the new one and inserts before the first
            // that is not, so an equal item goes in front of existing equals. Example: [1,3,5]
            // with 3 stops at index 1, giving [1,3,3,5] with the new 3 first. Cost is linear in
            // Count.
            var index = 0;

            while (index < _collection.Count && _lessThanFunc(_collection[index], item))
            {
                index++;
            }

            _collection.Insert(index, item);
        }

        public void Clear()
        {
            _collection.Clear();
        }

        public bool Contains(T item)
        {
            return _collection.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _collection.CopyTo(array, arrayIndex);
        }

        public bool Remove(T item)
        {
            return _collection.Remove(item);
        }

        /// <summary>
        /// Count and the indexer are implemented explicitly for each interface that declares them,
        /// so they are reached through those interfaces rather than on the class itself.
        /// </summary>
        int IReactiveCollection<T>.Count => _collection.Count;

        int ICollection<T>.Count => _collection.Count;

        T IReadOnlyReactiveCollection<T>.this[int index] => _collection[index];

        public void Move(int oldIndex, int newIndex)
        {
            throw new NotSupportedException();
        }

        public IObservable<CollectionAddEvent<T>> ObserveAdd()
        {
            return _collection.ObserveAdd();
        }

        public IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false)
        {
            return _collection.ObserveCountChanged(notifyCurrentCount);
        }

        public IObservable<CollectionMoveEvent<T>> ObserveMove()
        {
            return _collection.ObserveMove();
        }

        public IObservable<CollectionRemoveEvent<T>> ObserveRemove()
        {
            return _collection.ObserveRemove();
        }

        public IObservable<CollectionReplaceEvent<T>> ObserveReplace()
        {
            return _collection.ObserveReplace();
        }

        public IObservable<Unit> ObserveReset()
        {
            return _collection.ObserveReset();
        }

        public bool IsReadOnly => _collection.IsReadOnly;

        public int IndexOf(T item)
        {
            return _collection.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Removing by index cannot break the order, so it is passed through.
        /// </summary>
        public void RemoveAt(int index)
        {
            _collection.RemoveAt(index);
        }

        T IReactiveCollection<T>.this[int index]
        {
            get { return _collection[index]; }
            set { throw new NotSupportedException(); }
        }

        int IReadOnlyReactiveCollection<T>.Count => _collection.Count;

        T IList<T>.this[int index]
        {
            get { return _collection[index]; }
            set { throw new NotSupportedException(); }
        }
    }
}
