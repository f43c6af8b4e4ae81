/*
 * Describes one profile label by ID, name, value, options, answer type and per-category
 * permissions.
 */
using System.Collections.Generic;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Shared.ProtoMessages.Profile;

namespace Connect.Profiles.Types
{
	public struct ProfileLabelValueDefinition
	{
		public string ProfileLabelID
		{
			get;
			set;
		}

		public string Name
		{
			get;
			set;
		}

		public string Value
		{
			get;
			set;
		}

		public List<ProfileLabelOptionDefinition> Options
		{
			get;
			set;
		}

		/// <summary>
		/// One permission per contact category; struct copies share this dictionary and the Options
		/// list.
		/// </summary>
		public Dictionary<ContactCategoryType, ProfileLabelPermissionType> Permissions
		{
			get;
			set;
		}
		
		public ProfileLabelAnswerType AnswerType
		{
			get;
			set;
		}
	}
}
