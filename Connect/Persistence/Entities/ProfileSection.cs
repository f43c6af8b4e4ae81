/*
 * Defines a profile section by string ID with a name, a position and a last-modified time.
 */
using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;
using Connect.Common;

namespace Connect.Persistence.Entities
{
	public class ProfileSection : Entity
	{
		[Key] public string ID { get; set; }
		public string Name { get; set; }
		public int Position { get; set; }
		public DateTime LastModified { get; set; }
	}
}
