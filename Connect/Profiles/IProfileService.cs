using System;
using UniRx;
using Connect.GUISupport;
using Connect.Profiles.Types;
using Connect.Persistence.Entities;
using Connect.Shared.ProtoMessages.Profile;
using Connect.Shared.ProtoMessages.Contacts;

namespace Connect.Profiles
{
	/// <summary>
	/// Change methods return void, so callers get no completion or failure signal from them.
	/// </summary>
	public interface IProfileService
	{
		/// <summary>
		/// Omitting includeUnpopulatedLabels passes false. The definition comes back through the
		/// returned observable rather than directly.
		/// </summary>
		IObservable<ProfileDefinition> GetProfileDefinition(Guid connectUserID, bool includeUnpopulatedLabels = false);

		/// <summary>
		/// Every section definition comes back as a single array, not one item at a time.
		/// </summary>
		IObservable<ProfileSectionDefinition[]> GetAllProfileSectionDefinition();

		void UpdatePhoto(URL fileURL);

		/// <summary>
		/// This takes the internal value, not the text shown to the user.
		/// </summary>
		void ChangeLabelValue(string profileLabelID, string newInternalValue);

		void ChangeNickname(string newNickname);

		/// <summary>
		/// Gets the permission for showing the specified profile label to whoever has the specified contact category type.
		/// </summary>
		/// <param name="categoryType">The contact category type that might see the value</param>
		/// <param name="profileLabelID">The profile label ID</param>
		/// <returns>The permission of the specified profile label for the specified contact category type.</returns>
		IObservable<ProfileLabelPermission> GetProfileLabelPermission(ContactCategoryType categoryType, string profileLabelID);

		/// <summary>
		/// Sets the permission for showing the specified profile label to whoever has the specified contact category type.
		/// </summary>
		/// <param name="profileLabelID">The profile label id</param>
		/// <param name="categoryType">The contact category type</param>
		/// <param name="permissionType">The permission to set</param>
		void SetProfileLabelPermission(string profileLabelID, ContactCategoryType categoryType, ProfileLabelPermissionType permissionType);
	}
}
