/*
 * Payload for a deque addition: the added value and which end received it.
 */
namespace Connect.Utilities.Collections
{
    public struct AddEvent<T>
    {
        public T Value;
        public bool AddedToBack;
    }
}
