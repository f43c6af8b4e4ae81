using System.Collections.Generic;
using UniRx;

namespace Connect.Utilities.Collections
{
    /// <summary>A list that is replaced as a whole and notifies each new value.</summary>
    public interface IReadOnlyReactiveList<T> : IReadOnlyReactiveProperty<IList<T>>
    {
    }
}
