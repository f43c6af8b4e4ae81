/*
 * Stores a contact with four category flags, which the Extensions class in ReverseContact.cs reads
 * and writes through ContactCategoryType.
 */
using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;

namespace Connect.Persistence.Entities
{
	public class ClientContact : Entity
	{
		[Key] public Guid ClientContactID { get; set; }
		[Obsolete]
		public string Name { get; set; }
		public bool InCategoryPrivate { get; set; }
		public bool InCategoryFriends { get; set; }
		public bool InCategoryColleagues { get; set; }
		public bool InCategoryPublic { get; set; }
	}
}
