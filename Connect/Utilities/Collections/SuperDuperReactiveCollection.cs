/*
 * Holds every added item but exposes only those passing a reactive filter, kept ordered by a
 * reactive comparison; rejected items wait in a side list. Changing the predicate property runs
 * FilterNow, which moves items between the visible collection and the side list. Changing the
 * comparison runs SortNow, which reorders in place by moves. Readers and observers see only the
 * visible ReactiveCollection and its events. Missing arguments default to accept-all and
 * all-equal, which keeps insertion order.
 */
using System;
using System.Collections.Generic;
using UniRx;

namespace Connect.Utilities.Collections
{
    public class SuperDuperReactiveCollection<T> : IReadOnlyReactiveCollection<T>, IDisposable
    {
        private readonly IReadOnlyReactiveProperty<Predicate<T>> _predicate;
        private readonly IReadOnlyReactiveProperty<Comparison<T>> _comparison;
        private readonly ReactiveCollection<T> _collection;
        /// <summary>
        /// Items rejected by the current predicate; they are not kept sorted, because they are
        /// sorted in only when re-admitted.
        /// </summary>
        private readonly List<T> _omittedItems;
        private readonly IDisposable _disposable;

        public SuperDuperReactiveCollection(
            IReadOnlyReactiveProperty<Predicate<T>> predicate = null,
            IReadOnlyReactiveProperty<Comparison<T>> comparison = null)
        {
            _collection = new ReactiveCollection<T>();
            _omittedItems = new List<T>();
            _predicate = predicate ?? new ReactiveProperty<Predicate<T>>(_ => true);
            _comparison = comparison ?? new ReactiveProperty<Comparison<T>>((a, b) => 0);

            if (_predicate != null && _comparison != null)
            {
                // A single disposable covers both subscriptions, so Dispose stops reacting to
                // either property. Subscribing may run FilterNow and SortNow at once with the
                // current values, which does nothing on the empty collections.
                _disposable = StableCompositeDisposable.Create(
                    _predicate.Subscribe(_ => FilterNow()),
                    _comparison.Subscribe(_ => SortNow()));
            }
            else if (_predicate != null)
            {
                _disposable = _predicate.Subscribe(_ => FilterNow());
            }
            else if (_comparison != null)
            {
                _disposable = _comparison.Subscribe(_ => SortNow());
            }
        }

        public void Add(T item)
        {
            // Uses the current predicate and comparison. A passing item goes to its ordered slot
            // after any equal items and raises one add event.
            if (_predicate.Value(item))
            {
                _collection.InsertSorted(item, _comparison.Value);
            }
            else
            {
                _omittedItems.Add(item);
            }
        }

        public bool Remove(T item)
        {
            // Checks the hidden list first and the visible one only if the item was not there. A
            // remove event therefore fires only for a visible item.
            return _omittedItems.Remove(item) || _collection.Remove(item);
        }

        public void SortNow()
        {
            _collection.Sort(_comparison.Value);
        }

        /// <summary>
        /// Snapshots both functions so one pass uses a single predicate and ordering. Both loops
        /// run backwards, so RemoveAt never shifts an index still to be visited.
        /// </summary>
        public void FilterNow()
        {
            var predicate = _predicate.Value;
            var comparison = _comparison.Value;
            var itemsToOmit = new List<T>();

            for (var i = _collection.Count - 1; i >= 0; i--)
            {
                var item = _collection[i];

                if (!predicate(item))
                {
                    _collection.RemoveAt(i);
                    itemsToOmit.Add(item);
                }
            }

            for (var i = _omittedItems.Count - 1; i >= 0; i--)
            {
                var item = _omittedItems[i];

                if (predicate(item))
                {
                    _omittedItems.RemoveAt(i);
                    _collection.InsertSorted(item, comparison);
                }
            }

            // Newly rejected items join the side list only after the re-admission pass, so they
            // are not tested again against the predicate they just failed. Example: with x>2
            // changed to x>4, visible [3,5] and hidden [1] become [5] and [1,3].
            _omittedItems.AddRange(itemsToOmit);
        }

        public IEnumerator<T> GetEnumerator() => _collection.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _collection.GetEnumerator();

        public int Count => _collection.Count;
        public T this[int index] => _collection[index];

        public IObservable<CollectionAddEvent<T>> ObserveAdd() => _collection.ObserveAdd();

        public IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false) =>
            _collection.ObserveCountChanged(notifyCurrentCount);

        public IObservable<CollectionMoveEvent<T>> ObserveMove() => _collection.ObserveMove();
        public IObservable<CollectionRemoveEvent<T>> ObserveRemove() => _collection.ObserveRemove();
        public IObservable<CollectionReplaceEvent<T>> ObserveReplace() => _collection.ObserveReplace();
        public IObservable<Unit> ObserveReset() => _collection.ObserveReset();

        public void Dispose() => _disposable.Dispose();
    }
}
