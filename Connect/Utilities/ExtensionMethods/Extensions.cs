/*
 * General LINQ-style helpers for sequences, dictionaries, exceptions and type names. Flatten
 * builds on Yield, and PrettyName on JoinStrings, recursing through generic arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Connect.Utilities.ExtensionMethods
{
    public static class Extensions
    {
        public static void ForEach<T>(this IEnumerable<T> @this, Action<T> action)
        {
            // ToList takes a snapshot, so the action may change the source without breaking the
            // loop.
            foreach (var item in @this.ToList()) action(item);
        }

        public static void ForEach<TKey, TValue>(this IDictionary<TKey, TValue> @this, Action<TKey, TValue> action)
        {
            foreach (var pair in @this.ToList()) action(pair.Key, pair.Value);
        }

        public static string JoinStrings<T>(this IEnumerable<T> @this, string separator)
        {
            return string.Join(separator, @this);
        }

        public static int FindIndex<T>(this IEnumerable<T> @this, Func<T, bool> predicate)
        {
            var index = 0;
            foreach (var item in @this)
            {
                // Zero-based position of the first match; -1 if none matches or the sequence is
                // empty.
                if (predicate(item)) return index;
                index++;
            }
            return -1;
        }

        public static int FindIndex<T>(this IEnumerable<T> @this, T value)
        {
            return @this.FindIndex(item => EqualityComparer<T>.Default.Equals(item, value));
        }

        /// <summary>Each element followed by everything its children lead to, depth first.</summary>
        public static IEnumerable<T> Flatten<T>(this IEnumerable<T> @this, Func<T, IEnumerable<T>> children)
        {
            // Depth first, pre-order: A with children B and C, where B has child D, gives A, B, D,
            // C.
            return @this.SelectMany(item => item.Yield().Concat(children(item).Flatten(children)));
        }

        /// <summary>The value as a sequence of one.</summary>
        public static IEnumerable<T> Yield<T>(this T @this)
        {
            yield return @this;
        }

        public static TValue GetValueOr<TKey, TValue>(this IDictionary<TKey, TValue> @this, TKey key, TValue fallback)
        {
            TValue value;
            // A null key returns the fallback without calling TryGetValue.
            return key != null && @this.TryGetValue(key, out value) ? value : fallback;
        }

        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> @this, TKey key, Func<TKey, TValue> create)
        {
            TValue value;
            // create runs only for a missing key, and its result is stored before being returned.
            if (!@this.TryGetValue(key, out value))
                @this[key] = value = create(key);
            return value;
        }

        public static Exception Innermost(this Exception @this)
        {
            while (@this.InnerException != null) @this = @this.InnerException;
            return @this;
        }

        /// <summary>The type's name as C# writes it, with its generic arguments: Foo&lt;Bar&gt;.</summary>
        public static string PrettyName(this Type @this)
        {
            if (!@this.IsGenericType) return @this.Name;
            // Generic names end in a backtick and arity, e.g. "List`1"; Dictionary<string,
            // List<int>> becomes "Dictionary<String, List<Int32>>".
            var name = @this.Name.Substring(0, @this.Name.IndexOf('`'));
            return name + "<" + @this.GetGenericArguments().Select(PrettyName).JoinStrings(", ") + ">";
        }
    }
}
