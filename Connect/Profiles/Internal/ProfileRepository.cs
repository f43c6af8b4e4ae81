/*
 * Builds a live profile view for a user and, after an account restore, refills the label
 * repository from the server. GetProfileDefinition merges the user's name and photo streams with
 * the label sections from ProfileLabelRepository into one ProfileDefinition stream.
 * OnAccountRestored asks the "ProfileSystem" server endpoint for the stored profile values. For
 * each returned label, it writes the value and one visibility permission per contact category back
 * through ProfileLabelRepository.
 */
using System;
using UniRx;
using Connect.Common.Interfaces;
using Connect.User.Service;
using Connect.Files;
using Connect.GUISupport;
using Connect.Persistence.Entities;
using Connect.Persistence.Contexts;
using Connect.Persistence.Types;
using Connect.ServerProxy._Generated.WebServices;
using Connect.Actors;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Shared.ProtoMessages.Profile;
using Connect.Shared.ProtoMessages.Files;
using Connect.Shared.ProtoMessages.User;
using Zenject;
using Connect.User.ViewModels;
using Connect.Profiles.Types;

namespace Connect.Profiles.Internal
{
	internal class ProfileRepository : IAccountRestoreListener
	{
		[Inject]
		private IUserService UserService;

		[Inject]
		private ProfileLabelRepository ProfileLabelRepository;

		public IObservable<ProfileDefinition> GetProfileDefinition(Guid userID, bool includeUnpopulatedLabels = false)
		{
			var userInfo = this.UserService.GetUserInfo(userID);

			// CombineLatest emits nothing until all three streams have produced a value; after
			// that, any change in name, photo or sections emits a rebuilt definition.
			return Observable.CombineLatest(userInfo.Name, userInfo.PhotoURL, this.ProfileLabelRepository.GetProfileSections(userID, includeUnpopulatedLabels),
				(name, photoURL, sections) => new ProfileDefinition
				{
					Name = name,
					PhotoURL = photoURL,
					ProfileSections = sections,
				});
		}

		public void OnAccountRestored()
		{
			var request = new SelfProfileRestoreRequest();

			var endpoint = PID.Server("ProfileSystem");

			endpoint.Request<SelfProfileRestoreResponse>(request).Subscribe( response =>
			{
				foreach (var dto in response.Values)
				{
					this.ProfileLabelRepository.SetProfileLabelValue(dto.ProfileLabelId, dto.Value);

					// Each flag becomes Visible when true and Hidden when false, so every restored
					// label gets an explicit permission for all four categories.
					setPermissionHelper(ContactCategoryType.Private, dto.IsVisiblePrivate);
					setPermissionHelper(ContactCategoryType.Friends, dto.IsVisibleFriends);
					setPermissionHelper(ContactCategoryType.Colleagues, dto.IsVisibleColleagues);
					setPermissionHelper(ContactCategoryType.Public, dto.IsVisiblePublic);

					// The local function captures the current loop variable dto, so each call
					// targets the label being restored in this iteration.
					void setPermissionHelper(ContactCategoryType ccType, bool isVisible)
					{
						this.ProfileLabelRepository.SetProfileLabelPermission(dto.ProfileLabelId, ccType, isVisible ? ProfileLabelPermissionType.Visible : ProfileLabelPermissionType.Hidden);
					}
				}
			});
		}
	}

}
