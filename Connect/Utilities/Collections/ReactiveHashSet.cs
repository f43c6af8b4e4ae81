/*
 * A reactive property whose value is one mutable HashSet, changed in place. Each real change is
 * followed by a forced notification carrying the same set; changes that do nothing stay silent.
 */
using System.Collections.Generic;
using UniRx;

namespace Connect.Utilities.Collections
{
    public class ReactiveHashSet<T> : ReactiveProperty<HashSet<T>>
    {
        public ReactiveHashSet()
            : base(new HashSet<T>())
        {
        }

        public bool Add(T item)
        {
            if (!Value.Add(item))
            {
                return false;
            }

            // The reference is unchanged, so a plain Value assignment would be filtered out as
            // equal; forcing makes subscribers run again.
            SetValueAndForceNotify(Value);

            return true;
        }

        public bool Remove(T item)
        {
            if (!Value.Remove(item))
            {
                return false;
            }

            SetValueAndForceNotify(Value);

            return true;
        }

        public void Clear()
        {
            if (Value.Count == 0)
            {
                return;
            }

            Value.Clear();
            SetValueAndForceNotify(Value);
        }

        /// <summary>
        /// Re-evaluates membership on every notification. ReactiveProperty replays its value on
        /// subscribe, so the first result is the current membership. Equal results may repeat.
        /// </summary>
        public IObservable<bool> Contains(T value)
        {
            return this.Select(set => set.Contains(value));
        }

        public void Toggle(T item)
        {
            if (Value.Contains(item))
            {
                Remove(item);
            }
            else
            {
                Add(item);
            }
        }
    }
}
