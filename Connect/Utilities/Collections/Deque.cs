/*
 * A double-ended queue over a ring buffer that doubles when full. head is the front's slot, and
 * item i sits at (head + i) % length. Both add methods call Grow before writing, so a free slot
 * always exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Connect.Utilities.Collections
{
    /// <summary>A double-ended queue over a growing ring buffer; index 0 is the front.</summary>
    public class Deque<T> : IEnumerable<T>
    {
        /// <summary>
        /// Starts with room for 8 items; Grow doubles it to 16, 32, and so on.
        /// </summary>
        private T[] buffer = new T[8];
        private int head;

        public int Count { get; private set; }

        public Deque()
        {
        }

        public Deque(IEnumerable<T> collection)
        {
            foreach (var item in collection) AddToBack(item);
        }

        public T this[int index]
        {
            get
            {
                // Only 0..Count-1 are readable; ArgumentOutOfRangeException otherwise.
                if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException("index");
                return buffer[(head + index) % buffer.Length];
            }
        }

        public void AddToBack(T value)
        {
            Grow();
            buffer[(head + Count) % buffer.Length] = value;
            Count++;
        }

        public void AddToFront(T value)
        {
            Grow();
            // Steps head back one, wrapping; adding the length keeps the modulo non-negative, e.g.
            // head 0 of 8 becomes 7.
            head = (head + buffer.Length - 1) % buffer.Length;
            buffer[head] = value;
            Count++;
        }

        public T RemoveFromFront()
        {
            if (Count == 0) throw new InvalidOperationException("The deque is empty.");
            var value = buffer[head];
            // Clears the slot so the deque stops holding the removed value.
            buffer[head] = default(T);
            head = (head + 1) % buffer.Length;
            Count--;
            return value;
        }

        public T RemoveFromBack()
        {
            if (Count == 0) throw new InvalidOperationException("The deque is empty.");
            // The back is the last used slot after head, wrapping.
            var index = (head + Count - 1) % buffer.Length;
            var value = buffer[index];
            buffer[index] = default(T);
            Count--;
            return value;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (var i = 0; i < Count; i++) yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void Grow()
        {
            if (Count < buffer.Length) return;
            var bigger = new T[buffer.Length * 2];
            // Copies in front-to-back order, so the new array starts with the front at slot 0.
            for (var i = 0; i < Count; i++) bigger[i] = this[i];
            buffer = bigger;
            head = 0;
        }
    }
}
