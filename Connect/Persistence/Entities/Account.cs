/*
 * Stores a user account row keyed by UserID, with a nullable SessionID alongside it.
 */
using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;

namespace Connect.Persistence.Entities
{
	public class Account : Entity
	{
		[Key] public Guid UserID { get; set; }
		public Guid? SessionID { get; set; }
	}
}
