/*
 * Marker attribute for classes that the injector leaves unregistered when not running on mobile.
 */
using System;

namespace Connect.DependencyInjection
{
	[AttributeUsage(AttributeTargets.Class)]
	public class AndroidClassAttribute : Attribute
	{
		
#pragma warning disable 1591
		public AndroidClassAttribute()
		{
		}
#pragma warning restore 1591
	}
}
