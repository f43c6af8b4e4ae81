/*
 * Extension helpers that bridge observables and collections. They turn streams into reactive lists
 * or deques, keep lists ordered by binary search, and derive live views and event streams from a
 * reactive deque. Sort and InsertSorted both rely on BinarySearch, whose bounds are exclusive and
 * which returns the slot just after an equal item. The deque views read the deque's Count inside
 * event filters; this works with ReactiveDeque, which changes its storage before raising events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.Utilities.Collections.Interfaces;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;

namespace Connect.Utilities.Collections
{
    public static class Extensions
    {
        /// <summary>
        /// Returns at once; each list the source emits later replaces the reactive list's Value.
        /// </summary>
        public static ReactiveList<T> ToReactiveList<T>(
            this IObservable<IList<T>> @this)
        {
            var reactiveList = new ReactiveList<T>();
            @this.Subscribe(list => { reactiveList.Value = list; });
            return reactiveList;
        }

        /// <summary>
        /// Same bridging for List&lt;T&gt; sources; the array overload below works the same way.
        /// </summary>
        public static ReactiveList<T> ToReactiveList<T>(
            this IObservable<List<T>> @this)
        {
            var reactiveList = new ReactiveList<T>();
            @this.Subscribe(list => { reactiveList.Value = list; });
            return reactiveList;
        }

        public static ReactiveList<T> ToReactiveList<T>(
            this IObservable<T[]> @this)
        {
            var reactiveList = new ReactiveList<T>();
            @this.Subscribe(list => { reactiveList.Value = list; });
            return reactiveList;
        }

        /// <summary>
        /// Insertion sort done in place with Move, so observers get move events rather than a
        /// reset. Items 0..i-1 are already sorted, and item i moves only when it is smaller than
        /// its left neighbour. Example: [1,3,5,2] at i=3 finds slot 1 and moves 2 there, giving
        /// [1,2,3,5].
        /// </summary>
        public static void Sort<T>(this IReactiveCollection<T> collection, Comparison<T> comparison)
        {
            var n = collection.Count;
            for (var i = 1; i < n; i++)
            {
                var item = collection[i];
                var j = i - 1;

                if (comparison(item, collection[j]) < 0)
                {
                    // the search answers above its lower bound: -1 lets the item go to the front
                    var k = collection.BinarySearch(item, comparison, -1, j);
                    // Move takes the item out at i and reinserts it at k, shifting items k..i-1
                    // right by one.
                    collection.Move(i, k);
                }
            }
        }

        /// <summary>
        /// Both bounds are exclusive: the caller ensures item is not below list[lowerBound] (with
        /// -1 standing for no lower item) and is below list[upperBound]. The result lies in
        /// lowerBound+1..upperBound. On an equal element it returns the slot right after that
        /// element.
        /// </summary>
        public static int BinarySearch<T>(
            this IList<T> list,
            T item,
            Comparison<T> comparison,
            int lowerBound,
            int upperBound)
        {
            while (lowerBound < upperBound - 1)
            {
                // Integer division truncates toward zero, so lowerBound -1 with upperBound 2 gives
                // mid 0. While the loop runs, mid always lies strictly between the bounds.
                var mid = (lowerBound + upperBound) / 2;

                var midItem = list[mid];
                var comparisonResult = comparison(midItem, item);
                if (comparisonResult < 0) lowerBound = mid;
                else if (comparisonResult > 0) upperBound = mid;
                else return mid + 1;
            }

            // The loop ends with upperBound equal to lowerBound + 1, the first slot whose item is
            // greater than the new one.
            return upperBound;
        }

        /// <summary>
        /// Fast paths handle an empty list and items that belong at either end. Only after them is
        /// BinarySearch needed, with exclusive bounds 0 and Count-1, which hold because first &lt;
        /// item &lt; last. Example: [1,3,5] with 4 searches (0,2), sees 3 &lt; 4, and inserts at 2.
        /// </summary>
        public static void InsertSorted<T>(
            this IList<T> list,
            T item,
            Comparison<T> comparison)
        {
            if (list.Count == 0)
            {
                list.Add(item);
                return;
            }

            // The <= sends an item equal to the last one to the end, after the existing equal
            // items.
            if (comparison(list.Last(), item) <= 0)
            {
                list.Add(item);
                return;
            }

            // Here item is strictly below the last element; <= puts an item equal to the first one
            // in front of it.
            if (comparison(item, list.First()) <= 0)
            {
                list.Insert(0, item);
                return;
            }

            var index = list.BinarySearch(item, comparison, 0, list.Count - 1);

            list.Insert(index, item);
        }

        /// <summary>
        /// Every value the source emits is appended to the back of the new deque.
        /// </summary>
        public static ReactiveDeque<T> ToReactiveDeque<T>(
            this IObservable<T> observable)
        {
            var deque = new ReactiveDeque<T>();

            observable.Subscribe(deque.AddToBack);

            return deque;
        }

        /// <summary>
        /// Builds a mapped copy of the current contents, then mirrors later adds and removes at the
        /// same end, so dest stays aligned index by index with source. Removals ignore the event's
        /// value and simply drop the matching end of dest.
        /// </summary>
        public static IReadOnlyReactiveDeque<TR> Select<T, TR>(
            this IReadOnlyReactiveDeque<T> source,
            Func<T, TR> selectFunc)
        {
            // AsEnumerable makes this call bind to LINQ's Select instead of recursing into this
            // deque Select.
            var dest = new ReactiveDeque<TR>(source.AsEnumerable().Select(selectFunc));

            // AddTo registers the subscription on dest, so disposing dest ends the mirroring.
            source.ObserveAdd().Subscribe(ev =>
            {
                var selectedValue = selectFunc(ev.Value);

                if (ev.AddedToBack)
                {
                    dest.AddToBack(selectedValue);
                }
                else
                {
                    dest.AddToFront(selectedValue);
                }
            }).AddTo(dest);

            source.ObserveRemove().Subscribe(ev =>
            {
                if (ev.RemovedFromBack)
                {
                    dest.RemoveFromBack();
                }
                else
                {
                    dest.RemoveFromFront();
                }
            }).AddTo(dest);

            return dest;
        }

        /// <summary>
        /// Wraps every current item as an AddEvent flagged as added to the back and merges that
        /// with the live add events.
        /// </summary>
        public static IObservable<AddEvent<T>> ObserveAddAndReplay<T>(this IReadOnlyReactiveDeque<T> deque)
        {
            return Observable.Merge(
                deque.Select(value => new AddEvent<T>()
                {
                    AddedToBack = true,
                    Value = value,
                }).MakeObservable(),
                deque.ObserveAdd());
        }

        /// <summary>
        /// On each subscribe, replays the current items synchronously, then forwards the values of
        /// later additions.
        /// </summary>
        public static IObservable<T> ObserveAdded<T>(this IReadOnlyReactiveDeque<T> deque)
        {
            return Observable.Create<T>(observer =>
            {
                deque.ForEach(observer.OnNext);
                return deque.ObserveAdd().Select(ev => ev.Value).Subscribe(observer);
            });
        }

        /// <summary>
        /// Emits the current front (default when empty) on subscribe, then the new front after each
        /// change that can affect it. A back add matters only when the deque now holds exactly one
        /// item. A back removal matters only when at most one item is left, giving that item or
        /// default. Example: [a] plus AddToBack(b) has Count 2 and emits nothing.
        /// </summary>
        public static IObservable<T> ObserveFront<T>(this IReadOnlyReactiveDeque<T> deque)
        {
            return Observable.Create<T>(observer =>
            {
                observer.OnNext(deque.FirstOrDefault());

                return Observable.Merge(
                    deque.ObserveAdd().Where(ev => !ev.AddedToBack || deque.Count == 1).Select(ev => ev.Value),
                    deque.ObserveRemove().Where(ev => !ev.RemovedFromBack || deque.Count <= 1)
                        .Select(_ => deque.FirstOrDefault())
                ).Subscribe(observer);
            });
        }

        /// <summary>
        /// Mirror of ObserveFront for the back end, with the roles of the two ends swapped.
        /// </summary>
        public static IObservable<T> ObserveBack<T>(this IReadOnlyReactiveDeque<T> deque)
        {
            return Observable.Create<T>(observer =>
            {
                observer.OnNext(deque.LastOrDefault());

                return Observable.Merge(
                    deque.ObserveAdd().Where(ev => ev.AddedToBack || deque.Count == 1).Select(ev => ev.Value),
                    deque.ObserveRemove().Where(ev => ev.RemovedFromBack || deque.Count <= 1)
                        .Select(_ => deque.LastOrDefault())
                ).Subscribe(observer);
            });
        }

        /// <summary>
        /// Ties a subscription's lifetime to the deque: ReactiveDeque.Dispose disposes everything
        /// added here.
        /// </summary>
        private static IDisposable AddTo<T>(this IDisposable disposable, ReactiveDeque<T> deque)
        {
            deque.AddDisposable(disposable);
            return disposable;
        }
    }
}
