using Connect.Persistence.Types;
using NHibernate;
using NHibernate.SqlCommand;
using NHibernate.Type;

namespace Connect.Persistence.Internal
{
	[System.Serializable]
	internal class Interceptor : EmptyInterceptor
	{
		/// <summary>
		/// This field is shared by all sessions and threads, and it holds only the most recent
		/// statement.
		/// </summary>
		public static string LastSQLString = "";

		// NHibernate uses this to determine, if it will perform a save or an update for an object.
		public override bool? IsTransient(object entity)
		{
			// Uses the entity's own flag instead of inspecting the identifier. Every persisted
			// object must derive from Entity, or this cast throws.
			return ((Entity)entity).IsTransient;
		}

		public override bool OnLoad(object entity, object id, object[] state, string[] propertyNames, IType[] types)
		{
			((Entity)entity).MarkAsTransient();
			// Returning false tells NHibernate the state array was not changed.
			return false;
		}

		public override bool OnSave(object entity, object id, object[] state, string[] propertyNames, IType[] types)
		{
			((Entity)entity).MarkAsTransient();
			return false;
		}


		public override SqlString OnPrepareStatement(SqlString sql)
		{
			// Records the SQL text and returns the statement unaltered.
			LastSQLString = sql.ToString();
			return sql;
		}
	}
}
