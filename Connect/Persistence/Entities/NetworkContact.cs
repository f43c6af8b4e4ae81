/*
 * Links a client contact, by ClientContactID, to a NetworkUser value under its own
 * NetworkContactID key.
 */
using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;
using Connect.Common;

namespace Connect.Persistence.Entities
{
	public class NetworkContact : Entity
	{
		[Key] public Guid NetworkContactID { get; set; }
		public Guid ClientContactID { get; set; }
		public NetworkUser NetworkUser { get; set; }
	}
}
