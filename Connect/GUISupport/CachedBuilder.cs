/*
 * Base for builders whose results are made by the subclass's BuildInternal on first request for a
 * key and then served from a WeakReferenceCache.
 */
using JetBrains.Annotations;
using UniRx;

namespace Connect.GUISupport {
	public abstract class CachedBuilder<TKey, TResult> where TResult : class {
		readonly Connect.Utilities.Collections.WeakReferenceCache<TKey, TResult> _cache = new Connect.Utilities.Collections.WeakReferenceCache<TKey, TResult>();
		[NotNull] protected abstract TResult BuildInternal(TKey key);
		[NotNull] public TResult Build(TKey key) {
			return _cache.Lookup(key, BuildInternal);
		}
	}
}
