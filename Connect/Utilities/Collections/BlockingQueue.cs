/*
 * A thread-safe FIFO queue: consumers block in DequeueBlocking until an item arrives or Close is
 * called. Every member locks on the item list, which also serves as the Monitor for waiting and
 * waking.
 */
using System.Collections.Generic;
using System.Threading;

namespace Connect.Utilities.Collections
{
    /// <summary>A queue whose DequeueBlocking waits for an item; after Close it returns default(T).</summary>
    public class BlockingQueue<T>
    {
        private readonly LinkedList<T> items = new LinkedList<T>();
        private bool closed;

        public void Enqueue(T item)
        {
            lock (items)
            {
                items.AddLast(item);
                // Wakes every blocked consumer; each rechecks the list under the lock.
                Monitor.PulseAll(items);
            }
        }

        public T DequeueBlocking()
        {
            lock (items)
            {
                // A loop, not a single check, because another woken consumer may have taken the
                // item first.
                while (items.Count == 0 && !closed)
                    Monitor.Wait(items);
                // Items queued before Close are still handed out; only a closed, empty queue
                // returns default.
                if (items.Count == 0) return default(T);
                var item = items.First.Value;
                items.RemoveFirst();
                return item;
            }
        }

        public bool Remove(T item)
        {
            lock (items) return items.Remove(item);
        }

        public void Close()
        {
            lock (items)
            {
                closed = true;
                Monitor.PulseAll(items);
            }
        }
    }
}
