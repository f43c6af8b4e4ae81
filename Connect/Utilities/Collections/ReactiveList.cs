/*
 * Holds a list as the value of a reactive property; appending builds a new array from the old
 * contents plus the new values and assigns it, so subscribers are notified with a fresh list
 * instead of seeing the old one changed in place.
 */
using System.Collections.Generic;
using System.Linq;

using UniRx;

using Connect.Utilities.ExtensionMethods;

namespace Connect.Utilities.Collections
{
    public class ReactiveList<T> :
    ReactiveProperty<IList<T>>, IReadOnlyReactiveList<T>
    {
        public void Append(T value)
        {
            Append(value.Yield());
        }

        public void Append(IEnumerable<T> values)
        {
            Value = Value.Concat(values).ToArray();
        }

        public ReactiveList() : base(new T[0])
        {
        }

        public ReactiveList(IList<T> list) : base(list)
        {
        }

        public ReactiveList(T singleValue) : base(new T[] { singleValue })
        {
        }

    }
}
