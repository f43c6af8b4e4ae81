/*
 * Implements IProfileService as a thin facade in which every shown member forwards straight to one
 * injected repository without adding logic. Profile definitions come from ProfileRepository.
 * Section lists, label values and label permissions go through ProfileLabelRepository. Photo and
 * nickname changes go through SelfProfileRepository, which also updates the local database.
 */
using System;
using UniRx;
using Connect.User.Service;
using Connect.Files;
using Connect.GUISupport;
using Connect.Persistence.Entities;
using Connect.Persistence.Contexts;
using Connect.Persistence.Types;
using Connect.ServerProxy._Generated.WebServices;
using Connect.Shared.Status;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Shared.ProtoMessages.Profile;
using Connect.Actors;
using Zenject;
using Connect.Profiles.Types;

namespace Connect.Profiles.Internal
{
	internal class ProfileService : IProfileService
	{
		[Inject]
		private Connect.UnityBridge.Provider.IProfilePlaceholderProvider ProfilePlaceholderProvider;

		[Inject]
		private SelfProfileRepository SelfProfileRepository;

		[Inject]
		private ProfileRepository ProfileRepository;

		[Inject]
		private ProfileLabelRepository ProfileLabelRepository;

		/// <summary>
		/// The flag is passed on unchanged; a caller going through IProfileService who omits it
		/// gets that interface's default of false.
		/// </summary>
		public IObservable<ProfileDefinition> GetProfileDefinition(Guid connectUserID, bool includeUnpopulatedLabels = false) => this.ProfileRepository.GetProfileDefinition(connectUserID, includeUnpopulatedLabels);
		public IObservable<ProfileSectionDefinition[]> GetAllProfileSectionDefinition() => this.ProfileLabelRepository.GetAllProfileSections();

		public void UpdatePhoto(URL fileURL) => this.SelfProfileRepository.UpdateProfilePhoto(fileURL);

		/// <summary>
		/// The value is stored exactly as given, as the internal value; nothing here maps it from a
		/// displayed option.
		/// </summary>
		public void ChangeLabelValue(string profileLabelID, string newInternalValue) => this.ProfileLabelRepository.SetProfileLabelValue(profileLabelID, newInternalValue);

		public void ChangeNickname(string newNickname) => this.SelfProfileRepository.ChangeNickname(newNickname);

		/// <summary>
		/// The getter takes categoryType first and the setter takes profileLabelID first; each
		/// forwards its arguments in the order the repository method expects.
		/// </summary>
		public IObservable<ProfileLabelPermission> GetProfileLabelPermission(ContactCategoryType categoryType, string profileLabelID) => this.ProfileLabelRepository.GetProfileLabelPermission(categoryType, profileLabelID);

		public void SetProfileLabelPermission(string profileLabelID, ContactCategoryType categoryType, ProfileLabelPermissionType permissionType) => this.ProfileLabelRepository.SetProfileLabelPermission(profileLabelID, categoryType, permissionType);
	}
}
