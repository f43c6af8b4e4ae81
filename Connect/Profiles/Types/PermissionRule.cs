/*
 * Pairs one profile label permission type with a free-text description.
 */
using Connect.Shared.ProtoMessages.Profile;

namespace Connect.Profiles.Types
{
	public class PermissionRule
	{
		public ProfileLabelPermissionType Type;
		public string Description;
	}
}
