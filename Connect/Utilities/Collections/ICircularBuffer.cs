/*
 * Buffer contract that pairs queue-style Enqueue and Dequeue with list-style indexed access,
 * insertion and removal, plus a settable Capacity.
 */
namespace Connect.Utilities.Collections
{
    public interface ICircularBuffer<T>
    {
        int Count { get; }
        int Capacity { get; set; }
        T Enqueue(T item);
        T Dequeue();
        void Clear();
        T this[int index] { get; set; }
        int IndexOf(T item);
        void Insert(int index, T item);
        void RemoveAt(int index);
    }
}
