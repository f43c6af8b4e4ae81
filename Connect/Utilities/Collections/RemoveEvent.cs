namespace Connect.Utilities.Collections
{
    /// <summary>
    /// Payload of ReactiveDeque remove events; false means removed from the front.
    /// </summary>
    public struct RemoveEvent<T>
    {
        public T Value;
        public bool RemovedFromBack;
    }
}
