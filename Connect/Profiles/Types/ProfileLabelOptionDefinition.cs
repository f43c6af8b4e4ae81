using UniRx;
using Connect.GUISupport;

namespace Connect.Profiles.Types
{
	/// <summary>
	/// Option definition that is used to display the value and internally translate the ID.
	/// </summary>
	public struct ProfileLabelOptionDefinition
	{
		/// <summary>
		/// Because this is a struct, a default instance leaves both ID and Value null.
		/// </summary>
		public string ID;
		public string Value;
	}
}
