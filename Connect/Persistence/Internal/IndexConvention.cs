/*
 * Gives each [Index] property a database index named idx_ plus the property name, e.g.
 * idx_ConversationID.
 */
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.Instances;

namespace Connect.Persistence.Internal
{
	internal class IndexConvention : AttributePropertyConvention<IndexAttribute>
	{
		protected override void Apply(IndexAttribute attribute, IPropertyInstance property)
		{
			property.Index("idx_" + property.Name);
		}
	}
}
