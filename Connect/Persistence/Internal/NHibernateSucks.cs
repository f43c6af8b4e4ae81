/*
 * Saves entities with their explicit [Key] value, found through KeyByEntityType, which automapping
 * fills via IsId or DatabaseConfiguration restores from its serialized file.
 */
using System;
using System.Collections.Generic;
using Connect.Persistence.Types;
using FluentNHibernate;
using NHibernate;

namespace Connect.Persistence.Internal
{
	internal static class NHibernateSucks
	{
		public static void InsertOrUpdate(this ISession @this, Entity entity)
		{
			// IsTrue here sends the entity straight to Update; otherwise a lookup by key decides
			// between Save and Merge.
			if (entity.IsTransient)
				@this.Update(entity);
			else
			{
				// Throws KeyNotFoundException for a type with no recorded key member.
				object id = KeyByEntityType[entity.GetType()].GetValue(entity);
				// An existing row gets the entity's state merged into it, and a missing row is
				// saved under the entity's own key value.
				var originalEntity = @this.Get(entity.GetType(), id);

				if (originalEntity == null)
					@this.Save(entity, id);
				else
					@this.Merge(entity);
			}
		}

		public static void Insert(this ISession @this, Entity entity)
		{
			object id = KeyByEntityType[entity.GetType()].GetValue(entity);
			@this.Save(entity, id);
		}

		public static Dictionary<Type, Member> KeyByEntityType = new Dictionary<Type, Member>();
	}
}
