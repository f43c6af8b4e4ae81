/*
 * Builds a profile page for one recommended user taken from an array. The page shows name, photo
 * and read-only profile sections, and has a command to add the user as a contact plus commands
 * that load the neighbouring recommendation onto OrganizerViewStack. Neighbour pages come from
 * calling Build again with the same array, index ± 1 and the same callback.
 */
using System;
using System.Linq;
using Connect.GUISupport;
using Connect.UnityBridge.Provider;
using Connect.User.ViewModels;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.Organizer.ViewModels.Profiles;
using Connect.Profiles;
using Connect.Translation;
using UniRx;
using UnityEngine;
using Zenject;

namespace Connect.Organizer.ViewModels.Contacts
{
	// Remark
	//   We cannot pass Action<ConnectUserInfo[], int> directly because we need to keep track of the index of the connect user info instances array.
	//   Created view models need to have this index information for being able to load the profile info of the item before and after the current one.
	public class ContactRecommendationProfile : StackedViewModel
	{
		public IReadOnlyReactiveProperty<string> Name { get; private set; }
		public ScaledTextureLoader Photo { get; private set; }
		public IReadOnlyReactiveProperty<ProfileSection[]> Sections { get; private set; }
		public ReactiveCommand AddAsContactCommand { get; private set; }
		public ReactiveCommand LoadNextProfileCommand { get; private set; }
		public ReactiveCommand LoadPreviousProfileCommand { get; private set; }

		internal class Builder
		{
			[Inject] private IProfileService ProfileService;
			[Inject] private OrganizerViewStack OrganizerViewStack;
			[Inject] private ProfileSection.Builder ProfileSectionBuilder;
			[Inject] private IProfilePlaceholderProvider ProfilePlaceholderProvider;

			public ContactRecommendationProfile Build(ConnectUserInfo[] infos, int index, Action<ConnectUserInfo> onAddAsContact)
			{
				ConnectUserInfo info = infos[index];

				ContactRecommendationProfile vm = new ContactRecommendationProfile();

				vm.Name = info.Name;
				// The loader emits the human placeholder and, once PhotoURL yields a non-null URL,
				// the texture loaded at the requested resolution. Merging the two lets the
				// placeholder show until the download arrives.
				vm.Photo = new ScaledTextureLoader(res =>
				{
					var fallback = ProfilePlaceholderProvider.getProfilePlaceholder_Human();
					var request  = info.PhotoURL.WhereNotNull().Select(TextureUtils.LoadScaledFromURL).Then(loader => loader(res));
					return Observable.Merge(fallback, request);
				});
				vm.Sections = ProfileService.GetProfileDefinition(info.ConnectUserID)
					.Select(def => def.ProfileSections.Select(ProfileSectionBuilder.BuildReadOnly).ToArray())
					.ToReactiveProperty();
				// The caller's callback does the actual adding; the page then pops itself off the
				// organizer stack.
				vm.AddAsContactCommand = Command.Create(() =>
				{
					onAddAsContact(info);
					OrganizerViewStack.Pop();
				});
				// The enabled state is fixed at build time: index 0 disables previous, and the
				// last index (infos.Length - 1) disables next.
				vm.LoadPreviousProfileCommand = new ReactiveCommand(Observable.Return(index > 0)).WithSubscription(() => OrganizerViewStack.Load(Build(infos, index-1, onAddAsContact)));
				vm.LoadNextProfileCommand = new ReactiveCommand(Observable.Return(index < infos.Length-1)).WithSubscription(() => OrganizerViewStack.Load(Build(infos, index+1, onAddAsContact)));

				return vm;
			}
		}
	}
}
