/*
 * Stores one option of a profile label, linked by ProfileLabelID, with a description and its
 * position among that label's options.
 */
using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;
using Connect.Common;

namespace Connect.Persistence.Entities
{
	public class ProfileLabelOption : Entity
	{
		[Key] public string ProfileLabelOptionID { get; set; }
		public string ProfileLabelID { get; set; }
		public string Description { get; set; }
		public int Position { get; set; }
		public DateTime LastModified { get; set; }
	}
}
