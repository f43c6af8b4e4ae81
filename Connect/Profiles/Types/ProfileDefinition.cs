/*
 * Holds a profile's name, photo URL and the array of its sections.
 */
using Connect.GUISupport;

namespace Connect.Profiles.Types
{
	public struct ProfileDefinition
	{
		public string Name
		{
			get;
			set;
		}

		public URL PhotoURL
		{
			get;
			set;
		}

		public ProfileSectionDefinition[] ProfileSections
		{
			get;
			set;
		}
	}
}
