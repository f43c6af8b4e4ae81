/*
 * Stores a named contact category under a Guid key, along with its last-modified time.
 */
using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;
using Connect.Common;

namespace Connect.Persistence.Entities
{
	public class ContactCategory : Entity
	{
		[Key] public Guid ID { get; set; }
		public string Name { get; set; }
		public DateTime LastModified { get; set; }
	}
}
