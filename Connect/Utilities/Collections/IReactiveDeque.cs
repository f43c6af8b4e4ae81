/*
 * Adds mutation at both ends to the read-only reactive deque view.
 */
using Connect.Utilities.Collections.Interfaces;

namespace Connect.Utilities.Collections
{
    public interface IReactiveDeque<T> : IReadOnlyReactiveDeque<T>
    {
        void AddToFront(T value);
        T RemoveFromFront();
        void AddToBack(T value);
        T RemoveFromBack();
    }
}
