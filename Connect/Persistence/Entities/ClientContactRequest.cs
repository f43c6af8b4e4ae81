/*
 * Records a contact request under its own ID, with the requesting user's ID and the contact
 * category being requested.
 */
using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;
using Connect.Shared.ProtoMessages.Contacts;

namespace Connect.Persistence.Entities
{
	public class ClientContactRequest : Entity
	{
		[Key]
		public Guid ClientContactRequestID { get; set; }
		public Guid RequesterUserID { get; set; }
		public ContactCategoryType ContactCategoryType { get; set; }
	}
}
