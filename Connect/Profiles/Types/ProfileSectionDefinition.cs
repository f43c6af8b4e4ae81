/*
 * Groups a named section, with its ID, and the label definitions it contains.
 */
namespace Connect.Profiles.Types
{
	public struct ProfileSectionDefinition
	{
		public string Name
		{
			get;
			set;
		}

		public string ProfileSectionID;
		public ProfileLabelValueDefinition[] ProfileLabels
		{
			get;
			set;
		}
	}
}
