/*
 * Keeps a weak reference to the value produced for each key and returns it directly while it is
 * still alive. Otherwise it evaluates through a ReactiveCache whose zero duration drops the key
 * right after completion, so that cache only merges lookups that overlap while an evaluation is
 * running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;

namespace Connect.Utilities.Collections
{
    public class ReactiveReferenceCache<TKey, TValue> where TValue : class
    {
        readonly ReactiveCache<TKey, TValue> _reactiveCache = new ReactiveCache<TKey, TValue>(TimeSpan.Zero);
        readonly Dictionary<TKey, WeakReference> _referenceCache = new Dictionary<TKey, WeakReference>();

        public IObservable<TValue> Lookup(TKey key, Func<TKey, IObservable<TValue>> evaluateFunc)
        {
            return Lookup(key, ()=>evaluateFunc(key));
        }

        public IObservable<TValue> Lookup(TKey key, Func<IObservable<TValue>> evaluateFunc)
        {
            WeakReference cacheReference;
            
            if (_referenceCache.TryGetValue(key, out cacheReference))
            {
                // First check if reference is still alive
                if (cacheReference.Target is TValue target)
                {
                    // The cacheReference is a weak reference and so it could become unavailable
                    return Observable.Return(target);
                }
            }

            // Do records each emitted value, so if the sequence emits several values, the last one
            // becomes the cached reference.
            return _reactiveCache.Lookup(key, _ =>evaluateFunc().Do(value => _referenceCache[key] = new WeakReference(value)));
        }
    }
}
