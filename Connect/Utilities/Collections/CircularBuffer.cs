/*
 * A fixed-capacity ring buffer keeps the newest items and drops the oldest when full. _head marks
 * the oldest slot, and Count says how many slots after it, wrapping, are in use. Capacity changes,
 * Insert and RemoveAt copy the items into a list in oldest-to-newest order, edit it and lay it
 * back from slot 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Connect.Utilities.Collections
{
    /// <summary>
    /// A queue of at most Capacity items; enqueueing into a full buffer drops the oldest item.
    /// Enumerates and indexes from the oldest item to the newest.
    /// </summary>
    public class CircularBuffer<T> : ICircularBuffer<T>, IEnumerable<T>
    {
        private T[] _buffer;
        /// <summary>
        /// Slot of the oldest item; slot of index i is (_head + i) % capacity.
        /// </summary>
        private int _head;

        public CircularBuffer(int capacity)
        {
            if (capacity < 1) throw new ArgumentOutOfRangeException(nameof(capacity));
            _buffer = new T[capacity];
        }

        public int Count { get; private set; }

        public int Capacity
        {
            get { return _buffer.Length; }
            set
            {
                if (value < 1) throw new ArgumentOutOfRangeException(nameof(value));
                var items = new List<T>(this);
                // When shrinking, the oldest items go: five items set to capacity 3 keep the
                // newest three.
                if (items.Count > value) items.RemoveRange(0, items.Count - value);
                _buffer = new T[value];
                items.CopyTo(_buffer);
                _head = 0;
                Count = items.Count;
            }
        }

        /// <summary>Adds the item as the newest; returns the oldest item it pushed out of a full buffer, else default.</summary>
        public T Enqueue(T item)
        {
            var dropped = default(T);
            // Full: the newest overwrites the oldest. Capacity 3 holding A,B,C with head 0,
            // enqueue D: returns A, head becomes 1, order B,C,D.
            if (Count == _buffer.Length)
            {
                dropped = _buffer[_head];
                _buffer[_head] = item;
                _head = (_head + 1) % _buffer.Length;
            }
            else
            {
                // The free slot just past the newest item, wrapping to the array start.
                _buffer[(_head + Count) % _buffer.Length] = item;
                Count++;
            }
            return dropped;
        }

        /// <summary>Removes and returns the oldest item.</summary>
        public T Dequeue()
        {
            if (Count == 0) throw new InvalidOperationException("The buffer is empty.");
            var item = _buffer[_head];
            // Clears the slot so the buffer no longer holds the removed item.
            _buffer[_head] = default(T);
            _head = (_head + 1) % _buffer.Length;
            Count--;
            return item;
        }

        public void Clear()
        {
            Array.Clear(_buffer, 0, _buffer.Length);
            _head = 0;
            Count = 0;
        }

        public T this[int index]
        {
            get { return _buffer[Position(index)]; }
            set { _buffer[Position(index)] = value; }
        }

        public int IndexOf(T item)
        {
            var comparer = EqualityComparer<T>.Default;
            for (var i = 0; i < Count; i++)
            {
                if (comparer.Equals(this[i], item)) return i;
            }
            return -1;
        }

        /// <summary>Inserts the item at the index; in a full buffer the oldest item is dropped.</summary>
        public void Insert(int index, T item)
        {
            // Index may equal Count, which appends.
            if (index < 0 || index > Count) throw new ArgumentOutOfRangeException(nameof(index));
            var items = new List<T>(this);
            items.Insert(index, item);
            // Drops the oldest; inserting at index 0 of a full buffer therefore drops the new item
            // itself.
            if (items.Count > _buffer.Length) items.RemoveAt(0);
            Refill(items);
        }

        public void RemoveAt(int index)
        {
            // Called only to throw ArgumentOutOfRangeException for an index outside 0..Count-1.
            Position(index);
            var items = new List<T>(this);
            items.RemoveAt(index);
            Refill(items);
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (var i = 0; i < Count; i++)
            {
                yield return _buffer[(_head + i) % _buffer.Length];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private int Position(int index)
        {
            if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException(nameof(index));
            // E.g. capacity 4, head 3, index 2 gives slot 1.
            return (_head + index) % _buffer.Length;
        }

        private void Refill(List<T> items)
        {
            // Clears first so slots past the new Count hold no stale items.
            Array.Clear(_buffer, 0, _buffer.Length);
            items.CopyTo(_buffer);
            _head = 0;
            Count = items.Count;
        }
    }
}
