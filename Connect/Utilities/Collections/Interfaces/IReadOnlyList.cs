/*
 * Extends that read-only collection contract with get-only access by index.
 */
using System.Collections.Generic;

namespace Connect.Utilities.Collections.Interfaces
{
    public interface IReadOnlyList<T> : IReadOnlyCollection<T>
    {
        T this[int index] { get; }
    }
}
