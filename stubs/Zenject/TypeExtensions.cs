// Small replacement of ModestTree's TypeExtensions.HasAttribute written for this project, not Zenject's code.
using System;

namespace ModestTree
{
	public static class TypeExtensions
	{
		/// <summary>True when the type (or a base type, for inherited attributes) carries a T.</summary>
		public static bool HasAttribute<T>(this Type type) where T : Attribute => type.IsDefined(typeof(T), true);
	}
}
