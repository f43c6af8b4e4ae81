// Small replacement of Zenject's API written for this project (attributes, exception), not Zenject's code.
using System;

namespace Zenject
{
	/// <summary>Marks a field, property, method or constructor (or a parameter) that the DiContainer fills or calls.</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Parameter)]
	public class InjectAttribute : Attribute { }

	/// <summary>Like [Inject], but an unresolvable member is left as it is (a parameter gets its default).</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter)]
	public class InjectOptionalAttribute : Attribute { }

	/// <summary>Thrown when the container cannot resolve or build something.</summary>
	public class ZenjectException : Exception
	{
		public ZenjectException(string message) : base(message) { }
	}
}
