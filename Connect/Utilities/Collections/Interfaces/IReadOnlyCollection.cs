/*
 * Minimal read-only collection contract: an enumerable sequence with a known element count.
 */
using System.Collections.Generic;

namespace Connect.Utilities.Collections.Interfaces
{
    public interface IReadOnlyCollection<T> : IEnumerable<T>
    {
        int Count { get; }
    }
}
