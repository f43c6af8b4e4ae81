/*
 * Caches values by key through weak references. A value is rebuilt with the supplied factory when
 * none is cached or the cached one has been collected.
 */
using System;
using System.Collections.Generic;

namespace Connect.Utilities.Collections
{
    public class WeakReferenceCache<TKey, TValue>
        where TValue : class
    {
        private readonly Dictionary<TKey, WeakReference> _cache = new Dictionary<TKey, WeakReference>();

        public TValue Lookup(TKey key, Func<TValue> buildFunc)
        {
            WeakReference weakRef;

            // The type pattern fails when Target is null after collection, so a dead entry falls
            // through to a rebuild that overwrites it. Entries for collected values otherwise stay
            // in the dictionary.
            if (_cache.TryGetValue(key, out weakRef) && weakRef.Target is TValue target)
            {
                return target;
            }

            var value = buildFunc();
            _cache[key] = new WeakReference(value);
            return value;
        }

        /// <summary>
        /// Adapts a factory that needs the key to the parameterless overload above.
        /// </summary>
        public TValue Lookup(TKey key, Func<TKey, TValue> buildFunc)
        {
            return Lookup(key, () => buildFunc(key));
        }
    }
}
