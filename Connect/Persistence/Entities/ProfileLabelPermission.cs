/*
 * Stores the permission a contact category has on one profile label; rows are keyed by a string
 * that CreateKey builds from both.
 */
using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;
using Connect.Common;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Shared.ProtoMessages.Profile;

namespace Connect.Persistence.Entities
{
	public class ProfileLabelPermission : Entity
	{
		/// <summary>
		/// Enum interpolation writes the member name, e.g. label "age" with Friends gives
		/// "age_Friends".
		/// </summary>
		public static string CreateKey(string profileLabelID, ContactCategoryType contactCategoryType)
		{
			return $"{profileLabelID}_{contactCategoryType}";
		}

		[Key] public string ProfileLabelPermissionID { get; set; }
		public string ProfileLabelID { get; set; }
		public ContactCategoryType ContactCategory { get; set; }
		public ProfileLabelPermissionType Permission { get; set; }
		public DateTime LastModified { get; set; }

	}
}
