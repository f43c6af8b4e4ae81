/*
 * Defines a profile label by string ID: its name, the section it belongs to via ProfileSectionID,
 * its position and the type of answer it takes.
 */
using System;
using Connect.Persistence.Internal;
using Connect.Persistence.Types;
using Connect.Common;
using Connect.Shared.ProtoMessages.Profile;

namespace Connect.Persistence.Entities
{
	public class ProfileLabel : Entity
	{
		[Key] public string ProfileLabelID { get; set; }
		public string Name { get; set; }
		public int Position { get; set; }
		public string ProfileSectionID { get; set; }
		public DateTime LastModified { get; set; }
		public ProfileLabelAnswerType AnswerType { get; set; }
	}
}
