// Small replacement of ModestTree's LinqExtensions.Except(item) written for this project, not Zenject's code.
using System.Collections.Generic;
using System.Linq;

namespace ModestTree
{
	public static class LinqExtensions
	{
		/// <summary>The sequence without the items equal to the given one.</summary>
		public static IEnumerable<T> Except<T>(this IEnumerable<T> list, T item)
		{
			var comparer = EqualityComparer<T>.Default;
			return list.Where(x => !comparer.Equals(x, item));
		}
	}
}
