using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;

namespace Connect.Persistence.Entities
{
	/// <summary>
	/// A link row between a ClientContact and a ContactCategory. Both sides are plain Guid columns
	/// with no mapped reference.
	/// </summary>
	public class ClientContactCategory : Entity
	{
		/// <summary>
		/// ID of type ClientContactCategory
		/// </summary>
		[Key]
		public Guid ClientContactCategoryID { get; set; }

		/// <summary>
		/// ID of type ClientContact
		/// </summary>
		public Guid ClientContactID { get; set; }

		/// <summary>
		/// ID of type ContactCategory
		/// </summary>
		public Guid ContactCategoryID { get; set; }
	}
}
