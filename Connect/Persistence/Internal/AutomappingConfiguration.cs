/*
 * Tells the Fluent NHibernate automapper what to map: concrete types with a namespace that derive
 * from Entity become tables, only auto-properties become columns, and a [Key] property becomes the
 * identifier. IsId also records each identifier member in NHibernateSucks.KeyByEntityType for the
 * insert helpers.
 */
using System;
using FluentNHibernate;
using FluentNHibernate.Automapping;
using Connect.Persistence.Types;
using NHibernate.Mapping.ByCode;
using System.Linq;

namespace Connect.Persistence.Internal
{
	internal class AutomappingConfiguration : DefaultAutomappingConfiguration
	{
		public override bool ShouldMap(Type type)
		{
			if (!base.ShouldMap(type))
				return false;

			if (type.Namespace == null)
				return false;

			if (type.IsAbstract)
				return false;

			if (type.GetBaseTypes().Contains(typeof(Entity)))
				return true;

			return false;
		}

		public override bool ShouldMap(Member member)
		{
			return member.IsAutoProperty;
		}

		public override bool IsId(Member member)
		{
			if (!Attribute.IsDefined(member.MemberInfo, typeof(KeyAttribute)))
				return false;

			// Dictionary.Add throws if the same declaring type is recorded twice.
			NHibernateSucks.KeyByEntityType.Add(member.DeclaringType, member);
			return true;
		}

		/// <summary>
		/// Types from System namespaces, such as Guid, DateTime and string, and enums stay plain
		/// columns, while other value types and classes not directly deriving from Entity are
		/// mapped as components.
		/// </summary>
		public override bool IsComponent(Type type)
		{
			if (type.Namespace.StartsWith("System"))
				return false;

			if (type.IsEnum)
				return false;

			if (type.IsValueType)
				return true;

			if (type.BaseType == typeof(Entity))
				return false;

			return true;
		}

		public override bool IsDiscriminated(Type type)
		{
			return true;
		}
	}
}
