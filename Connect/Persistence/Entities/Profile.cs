/*
 * Records a profile row per user, keyed by UserID, with its last-modified time.
 */
using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;
using Connect.Common;

namespace Connect.Persistence.Entities
{
	public class Profile : Entity
	{
		[Key] public Guid UserID { get; set; }
		public DateTime LastModified { get; set; }
	}
}
