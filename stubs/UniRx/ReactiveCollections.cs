// Small replacement of UniRx's API written for this project (not UniRx's code): reactive collection and dictionary.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UniRx
{
    public struct CollectionAddEvent<T>
    {
        public CollectionAddEvent(int index, T value) { Index = index; Value = value; }
        public int Index { get; }
        public T Value { get; }
        public override string ToString() => $"Index:{Index} Value:{Value}";
    }

    public struct CollectionRemoveEvent<T>
    {
        public CollectionRemoveEvent(int index, T value) { Index = index; Value = value; }
        public int Index { get; }
        public T Value { get; }
        public override string ToString() => $"Index:{Index} Value:{Value}";
    }

    public struct CollectionMoveEvent<T>
    {
        public CollectionMoveEvent(int oldIndex, int newIndex, T value) { OldIndex = oldIndex; NewIndex = newIndex; Value = value; }
        public int OldIndex { get; }
        public int NewIndex { get; }
        public T Value { get; }
        public override string ToString() => $"OldIndex:{OldIndex} NewIndex:{NewIndex} Value:{Value}";
    }

    public struct CollectionReplaceEvent<T>
    {
        public CollectionReplaceEvent(int index, T oldValue, T newValue) { Index = index; OldValue = oldValue; NewValue = newValue; }
        public int Index { get; }
        public T OldValue { get; }
        public T NewValue { get; }
        public override string ToString() => $"Index:{Index} OldValue:{OldValue} NewValue:{NewValue}";
    }

    public interface IReadOnlyReactiveCollection<T> : IEnumerable<T>
    {
        int Count { get; }
        T this[int index] { get; }
        IObservable<CollectionAddEvent<T>> ObserveAdd();
        IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false);
        IObservable<CollectionMoveEvent<T>> ObserveMove();
        IObservable<CollectionRemoveEvent<T>> ObserveRemove();
        IObservable<CollectionReplaceEvent<T>> ObserveReplace();
        IObservable<Unit> ObserveReset();
    }

    public interface IReactiveCollection<T> : IList<T>, IReadOnlyReactiveCollection<T>
    {
        new int Count { get; }
        new T this[int index] { get; set; }
        void Move(int oldIndex, int newIndex);
    }

    /// <summary>A list that notifies each change (on the thread that makes it): add, remove, move, replace, reset (Clear) and count.</summary>
    public class ReactiveCollection<T> : Collection<T>, IReactiveCollection<T>, IDisposable
    {
        Subject<CollectionAddEvent<T>> add;
        Subject<CollectionRemoveEvent<T>> remove;
        Subject<CollectionMoveEvent<T>> move;
        Subject<CollectionReplaceEvent<T>> replace;
        Subject<Unit> reset;
        Subject<int> countChanged;
        bool isDisposed;

        /// <summary>
        /// Only the empty constructor exists here, while UniRx's ReactiveCollection can also be
        /// built from an IEnumerable&lt;T&gt; or a List&lt;T&gt;.
        /// </summary>
        public ReactiveCollection() { }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            add?.OnNext(new CollectionAddEvent<T>(index, item));
            countChanged?.OnNext(Count);
        }

        protected override void RemoveItem(int index)
        {
            var old = this[index];
            base.RemoveItem(index);
            remove?.OnNext(new CollectionRemoveEvent<T>(index, old));
            countChanged?.OnNext(Count);
        }

        protected override void SetItem(int index, T item)
        {
            var old = this[index];
            base.SetItem(index, item);
            replace?.OnNext(new CollectionReplaceEvent<T>(index, old, item));
        }

        protected override void ClearItems()
        {
            var before = Count;
            base.ClearItems();
            reset?.OnNext(Unit.Default);
            if (before > 0) countChanged?.OnNext(Count);
        }

        public void Move(int oldIndex, int newIndex)
        {
            var item = this[oldIndex];
            base.RemoveItem(oldIndex);
            base.InsertItem(newIndex, item);
            move?.OnNext(new CollectionMoveEvent<T>(oldIndex, newIndex, item));
        }

        public IObservable<CollectionAddEvent<T>> ObserveAdd() => Lazy(ref add);
        public IObservable<CollectionRemoveEvent<T>> ObserveRemove() => Lazy(ref remove);
        public IObservable<CollectionMoveEvent<T>> ObserveMove() => Lazy(ref move);
        public IObservable<CollectionReplaceEvent<T>> ObserveReplace() => Lazy(ref replace);
        public IObservable<Unit> ObserveReset() => Lazy(ref reset);

        /// <summary>Counts after each change of count; with notifyCurrentCount, the current count first on subscribe.</summary>
        public IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false)
        {
            var changes = Lazy(ref countChanged);
            if (!notifyCurrentCount) return changes;
            // After Dispose this stub still emits the current count before completing, while UniRx
            // returns an empty sequence for a disposed collection whatever notifyCurrentCount is.
            return Observable.Create<int>(observer =>
            {
                observer.OnNext(Count);
                return changes.Subscribe(observer);
            });
        }

        IObservable<TEvent> Lazy<TEvent>(ref Subject<TEvent> subject)
        {
            if (isDisposed) return Observable.Empty<TEvent>();
            return subject ?? (subject = new Subject<TEvent>());
        }

        /// <summary>Completes every observer of the collection's changes.</summary>
        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            add?.OnCompleted();
            remove?.OnCompleted();
            move?.OnCompleted();
            replace?.OnCompleted();
            reset?.OnCompleted();
            countChanged?.OnCompleted();
        }
    }

    public struct DictionaryAddEvent<TKey, TValue>
    {
        public DictionaryAddEvent(TKey key, TValue value) { Key = key; Value = value; }
        public TKey Key { get; }
        public TValue Value { get; }
        public override string ToString() => $"Key:{Key} Value:{Value}";
    }

    public struct DictionaryRemoveEvent<TKey, TValue>
    {
        public DictionaryRemoveEvent(TKey key, TValue value) { Key = key; Value = value; }
        public TKey Key { get; }
        public TValue Value { get; }
        public override string ToString() => $"Key:{Key} Value:{Value}";
    }

    public struct DictionaryReplaceEvent<TKey, TValue>
    {
        public DictionaryReplaceEvent(TKey key, TValue oldValue, TValue newValue) { Key = key; OldValue = oldValue; NewValue = newValue; }
        public TKey Key { get; }
        public TValue OldValue { get; }
        public TValue NewValue { get; }
        public override string ToString() => $"Key:{Key} OldValue:{OldValue} NewValue:{NewValue}";
    }

    /// <summary>A dictionary that notifies adds, removes and replacements (setting an existing key) on the thread that makes them.</summary>
    public class ReactiveDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IDisposable
    {
        readonly Dictionary<TKey, TValue> inner = new Dictionary<TKey, TValue>();
        /// <summary>
        /// Only adds, removes and replacements can be observed in this stub, and no count change is
        /// ever reported, while UniRx's ReactiveDictionary also offers ObserveCountChanged and
        /// ObserveReset.
        /// </summary>
        readonly Subject<DictionaryAddEvent<TKey, TValue>> add = new Subject<DictionaryAddEvent<TKey, TValue>>();
        readonly Subject<DictionaryRemoveEvent<TKey, TValue>> remove = new Subject<DictionaryRemoveEvent<TKey, TValue>>();
        readonly Subject<DictionaryReplaceEvent<TKey, TValue>> replace = new Subject<DictionaryReplaceEvent<TKey, TValue>>();

        /// <summary>
        /// Only the empty constructor exists here, while UniRx's ReactiveDictionary can also be
        /// built with a key comparer or from an existing dictionary.
        /// </summary>
        public ReactiveDictionary() { }

        public TValue this[TKey key]
        {
            get => inner[key];
            set
            {
                if (inner.TryGetValue(key, out var old))
                {
                    inner[key] = value;
                    replace.OnNext(new DictionaryReplaceEvent<TKey, TValue>(key, old, value));
                }
                else
                {
                    inner[key] = value;
                    add.OnNext(new DictionaryAddEvent<TKey, TValue>(key, value));
                }
            }
        }

        public int Count => inner.Count;
        public ICollection<TKey> Keys => inner.Keys;
        public ICollection<TValue> Values => inner.Values;
        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly => false;

        public void Add(TKey key, TValue value)
        {
            inner.Add(key, value);
            add.OnNext(new DictionaryAddEvent<TKey, TValue>(key, value));
        }

        public bool Remove(TKey key)
        {
            if (!inner.TryGetValue(key, out var old)) return false;
            inner.Remove(key);
            remove.OnNext(new DictionaryRemoveEvent<TKey, TValue>(key, old));
            return true;
        }

        /// <summary>Removes every entry, notifying each removal.</summary>
        public void Clear()
        {
            // Clearing sends one remove event for each entry that was present, unlike UniRx, whose
            // Clear sends a single reset notification and no remove events.
            var old = new List<KeyValuePair<TKey, TValue>>(inner);
            inner.Clear();
            foreach (var pair in old) remove.OnNext(new DictionaryRemoveEvent<TKey, TValue>(pair.Key, pair.Value));
        }

        public bool ContainsKey(TKey key) => inner.ContainsKey(key);
        public bool TryGetValue(TKey key, out TValue value) => inner.TryGetValue(key, out value);

        public IObservable<DictionaryAddEvent<TKey, TValue>> ObserveAdd() => add;
        public IObservable<DictionaryRemoveEvent<TKey, TValue>> ObserveRemove() => remove;
        public IObservable<DictionaryReplaceEvent<TKey, TValue>> ObserveReplace() => replace;

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) =>
            ((ICollection<KeyValuePair<TKey, TValue>>)inner).Contains(item);
        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) =>
            ((ICollection<KeyValuePair<TKey, TValue>>)inner).CopyTo(array, arrayIndex);
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) =>
            ((ICollection<KeyValuePair<TKey, TValue>>)this).Contains(item) && Remove(item.Key);

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
            add.OnCompleted();
            remove.OnCompleted();
            replace.OnCompleted();
        }
    }
}
