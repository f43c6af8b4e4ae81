/*
 * Stores one user's value for one profile label under a string key that combines both.
 */
using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;
using Connect.Common;

namespace Connect.Persistence.Entities
{
	public class ProfileLabelValue : Entity
	{
		/// <summary>
		/// The Guid is written in its default hyphenated form, then an underscore and the label ID.
		/// </summary>
		public static string CreateKey(Guid userID, string profileLabelID)
		{
			return $"{userID}_{profileLabelID}";
		}

		[Key] public string ProfileLabelValueID { get; set; }
		public Guid UserID { get; set; }
		public string ProfileLabelID { get; set; }
		public string Value { get; set; }
		public DateTime LastModified { get; set; }
	}
}
