/*
 * Builds the read-only profile page for one contact in a list, with its profile sections, one tab
 * per contact category, and commands that step to the neighbouring contact. Builder.Build picks
 * contactInfos[index], and each navigation command calls Build again with index ± 1 and loads the
 * result onto OrganizerViewStack, so the whole list is carried from page to page. Category tabs
 * open a confirmation memo on ScreenSpaceViewStack. The Public tab offers to remove the contact;
 * the other tabs offer to toggle membership or send a contact request, and each confirmed action
 * clears that stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.Contacts;
using Connect.Contacts.Types;
using Connect.GUISupport;
using Connect.Organizer.Types;
using Connect.Organizer.ViewModels.Profiles;
using Connect.Profiles;
using Connect.Profiles.Types;
using Connect.ScreenSpace;
using Connect.ScreenSpace.ViewModels;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Shared.ProtoMessages.Profile;
using Connect.TutorBot;
using Connect.UnityBridge.Provider;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.Translation;
using UniRx;
using UnityEngine;
using Zenject;
using Connect.Logging;

namespace Connect.Organizer.ViewModels.Contacts
{
	public class ClientContactProfile : StackedOrganizerPageModel, IContactCategoryTabInteractor
	{
		public override OrganizerPageIndex       PageIndex              => new OrganizerPageIndex(OrganizerTabType.Contacts);

		public ContactInfo                       ContactInfo            { get; }
		public IReactiveProperty<ProfileSection[]> Sections             { get; }
		public ContactCategoryTab[]              CategoryTabs           { get; }
		public ReactiveCommand                   LoadNextContactCommand     { get; }
		public ReactiveCommand                   LoadPreviousContactCommand { get; }

		public ClientContactProfile(ContactInfo contactInfo, IReactiveProperty<ProfileSection[]> sections, ContactCategoryTab[] categoryTabs, ReactiveCommand loadNextContactCommand, ReactiveCommand loadPreviousContactCommand)
		{
			ContactInfo            = contactInfo;
			Sections               = sections;
			CategoryTabs           = categoryTabs;
			LoadNextContactCommand = loadNextContactCommand;
			LoadPreviousContactCommand = loadPreviousContactCommand;
		}

		internal class Builder
		{
			[Inject] private Memo2Buttons.Builder Memo2ButtonsBuilder;
			[Inject] private IContactColorsProvider ContactColorsProvider;
			[Inject] private IContactService ContactService;
			[Inject] private IProfileService ProfileService;
			[Inject] private OrganizerViewStack OrganizerViewStack;
			[Inject] private ScreenSpaceViewStack ScreenSpaceViewStack;
			[Inject] private ProfileSection.Builder ProfileSectionBuilder;
			[Inject] private ContactCategoryTab.Builder ContactCategoryTabBuilder;
			[Inject] private ContactList.Builder ContactListBuilder;

			/// <summary>
			/// index must be a valid position in contactInfos. The list lives on only inside the
			/// navigation closures, and every call, including those made by swiping, fires
			/// ContactProfileOpened again.
			/// </summary>
			public ClientContactProfile Build(IList<ContactInfo> contactInfos, int index)
			{
				ContactInfo contactInfo = contactInfos[index];

				QuestTrigger.ContactProfileOpened.Execute();

				return new ClientContactProfile(contactInfo, GetSections(contactInfo), GetContactCategoryTabs(contactInfo), GetLoadNextContactCommand(contactInfos, index), GetLoadPreviousContactCommand(contactInfos, index));
			}

			/// <summary>
			/// Registered users (ConnectUserID set) take their sections from the profile service
			/// and update whenever that observable emits. Other contacts get one fixed section per
			/// NetworkUserInfo, built once. Its labels are that info's properties as read-only text
			/// fields, with the key serving as both name and label ID, so a contact with two
			/// network infos yields two sections.
			/// </summary>
			private IReactiveProperty<ProfileSection[]> GetSections(ContactInfo contactInfo)
			{
				if (contactInfo.ConnectUserID.HasValue)
				{
					return ProfileService.GetProfileDefinition(contactInfo.ConnectUserID.Value)
					                     .Select(x => x.ProfileSections.Select(ProfileSectionBuilder.BuildReadOnly).ToArray())
					                     .ToReactiveProperty();
				}
				else
				{
					return new ReactiveProperty<ProfileSection[]>(
						contactInfo.NetworkUserInfos
						           .Select(nui => new ProfileSectionDefinition
						                          {
							                          ProfileSectionID = "..",
							                          Name             = "[NoSection]",
							                          ProfileLabels    = nui.Properties
							                                                .Select(prop => new ProfileLabelValueDefinition
							                                                                {
								                                                                Name           = prop.Key,
								                                                                Value          = prop.Value,
								                                                                AnswerType     = ProfileLabelAnswerType.ProfileTextField,
								                                                                ProfileLabelID = prop.Key,
								                                                                Options        = null
							                                                                })
							                                                .ToArray()
						                          })
						           .Select(ProfileSectionBuilder.BuildReadOnly)
						           .ToArray());
				}
			}

			/// <summary>
			/// Returns one tab per ContactCategoryType value, in the order EnumUtils.AsArray gives
			/// them. The membership and reverse flags follow the contact's AssignedCategories and
			/// ReverseCategories observables. Only Public gets a translated label; the other tabs
			/// pass a null label.
			/// </summary>
			private ContactCategoryTab[] GetContactCategoryTabs(ContactInfo contactInfo)
			{
				return EnumUtils.AsArray<ContactCategoryType>().Select(cat => {
					IReadOnlyReactiveProperty<string> labelValue = cat == ContactCategoryType.Public ? Translator.tr2(R.PublicContact) : null;
					ReactiveProperty<bool> isInCategory = contactInfo.AssignedCategories.Select(cats => cats.Contains(cat)).ToReactiveProperty();
					ReactiveProperty<bool> isInCategoryReverse = contactInfo.ReverseCategories.Select(cats => cats.Contains(cat)).ToReactiveProperty();
					// Public cannot be on the reverse list:
					if (cat == ContactCategoryType.Public) isInCategoryReverse.Value = false;

					// Ticking Public means removing the contact outright, so it opens the removal
					// memo. Any other category opens the toggle memo with that tab's own two
					// flags.
					Action tickCommand = cat == ContactCategoryType.Public
						? (Action) (() => ShowContactRemoveMemo(contactInfo))
						: () => ShowContactToggleCategoryMemo(contactInfo, cat, isInCategory, isInCategoryReverse);

					return ContactCategoryTabBuilder.Build(cat, labelValue, isInCategory, isInCategoryReverse, tickCommand);
				}).ToArray();
			}

			/// <summary>
			/// Whether the command can run is fixed when the page is built, so at index 0 it stays
			/// disabled. Running it builds the page for index - 1 and loads it.
			/// </summary>
			private ReactiveCommand GetLoadPreviousContactCommand(IList<ContactInfo> contactInfos, int index)
			{
				return Command.Create(Observable.Return(index > 0), () => {
					QuestTrigger.SwipeToChangeContact.Execute();
					OrganizerViewStack.Load(Build(contactInfos, index - 1));
				});
			}

			/// <summary>
			/// For a list of 3 contacts at index 2, 2 &lt; 3 - 1 is false, so the command stays
			/// disabled; at index 1 it loads the page for index 2.
			/// </summary>
			private ReactiveCommand GetLoadNextContactCommand(IList<ContactInfo> contactInfos, int index)
			{
				return Command.Create(Observable.Return(index < contactInfos.Count - 1), () => {
					QuestTrigger.SwipeToChangeContact.Execute();
					OrganizerViewStack.Load(Build(contactInfos, index + 1));
				});
			}

			/// <summary>
			/// Maps a category to its display colour; any value outside the four handled cases
			/// throws ArgumentOutOfRangeException.
			/// </summary>
			private Color ColorFromCategory(ContactCategoryType ccType)
			{
				switch (ccType)
				{
					case ContactCategoryType.Private:	return ContactColorsProvider.GetPrivateColor();
					case ContactCategoryType.Friends:	return ContactColorsProvider.GetFriendsColor();
					case ContactCategoryType.Colleagues:	return ContactColorsProvider.GetColleaguesColor();
					case ContactCategoryType.Public:		return ContactColorsProvider.GetPublicColor();
					default: throw new ArgumentOutOfRangeException(nameof(ccType), ccType, null);
				}
			}

			/// <summary>
			/// Confirming removes the contact by its ClientContactID, clears ScreenSpaceViewStack
			/// and turns the organizer to a freshly built contact list, since this profile no
			/// longer has a contact behind it.
			/// </summary>
			private Memo2Buttons CreateContactRemoveMemo(ContactInfo contactInfo)
			{
				ReactiveCommand removeCommand = Command.Create( () => {
					ContactService.RemoveContact(contactInfo.ClientContactID);
					ScreenSpaceViewStack.Clear();
					OrganizerViewStack.TurnToPageCommand.Execute(ContactListBuilder.Build());
				});

				return Memo2ButtonsBuilder.Build(
					Translator.tr("R.RemoveContact", contactInfo.Name),
					Command.Create(false, () => {} ),
					removeCommand, Translator.tr("R.RemoveNamedContact", contactInfo.Name.Value), "Sprites.ContactIcons.Remove",
					removeCommand, "", "Sprites.ContactIcons.Remove");
			}

			/// <summary>
			/// Fires the quest trigger before the memo is pushed onto ScreenSpaceViewStack.
			/// </summary>
			private void ShowContactRemoveMemo(ContactInfo contactInfo)
			{
				QuestTrigger.ContactRemoveConfirmationShowed.Execute();
				ScreenSpaceViewStack.Load(CreateContactRemoveMemo(contactInfo));
			}

			private void ShowContactToggleCategoryMemo(ContactInfo contactInfo, ContactCategoryType cat, ReactiveProperty<bool> isInCategory, ReactiveProperty<bool> isInCategoryReverse)
			{
				Log.Verbose("ScreenSpaceViewStack.Load(CreateContactToggleCategoryMemo());");
				ScreenSpaceViewStack.Load(CreateContactToggleCategoryMemo(contactInfo, cat, isInCategory, isInCategoryReverse));
			}

			private Memo2Buttons CreateContactToggleCategoryMemo(ContactInfo contactInfo, ContactCategoryType cat, ReactiveProperty<bool> isInCategory, ReactiveProperty<bool> isInCategoryReverse)
			{
				// Both flags are read once, when the memo is made, so the memo shows and sends a
				// snapshot. If isInCategory is true at that moment, addToCategory is false, the
				// remove text and icon are shown, and confirming sends (cat, false).
				bool addToCategory = !isInCategory.Value;
				bool canCreateContactRequest = !isInCategoryReverse.Value;

				// The title is the translation of a key built from the enum name, for example
				// ContactCategoryType.Friends, coloured by ColorFromCategory.
				ReactiveProperty<string> categoryName = new ReactiveProperty<string>(ColorUtils.Colorized(Translator.tr(string.Format("ContactCategoryType.{0}", cat)), ColorFromCategory(cat)));

				// Sends only this one category change, clears the memo stack, then fires the quest
				// trigger.
				ReactiveCommand toggleCategoryCommand = Command.Create( () => {
					ContactService.SetContactCategories(
						contactInfo.ClientContactID, 
						new KeyValuePair<ContactCategoryType, bool>(cat, addToCategory));
					ScreenSpaceViewStack.Clear();
					QuestTrigger.ContactAddedToCategory.Execute();
				});

				// The command is enabled only for contacts that have a ConnectUserID and are not
				// already in the reverse list for cat. This guard is what keeps the
				// ConnectUserID.Value read below from running on a contact without an ID.
				ReactiveCommand contactRequestCommand = Command.Create(Observable.Return(contactInfo.ConnectUserID.HasValue && canCreateContactRequest), () => {
					ContactService.CreateContactRequest(contactInfo.ConnectUserID.Value, cat);
					ScreenSpaceViewStack.Clear();
				});
				
				// The request button's icon switches to the already-added sprite when the reverse
				// flag was set at memo creation.
				return Memo2ButtonsBuilder.Build(
					categoryName.Value,
					Command.Create(false, () => {} ), toggleCategoryCommand,
					Translator.tr(addToCategory ? "R.AddContactToCategory" : "R.RemoveContactFromCategory", categoryName.Value),
					addToCategory ? "Sprites.ContactIcons.Add" : "Sprites.ContactIcons.Remove",
					contactRequestCommand, 
					Translator.tr("R.ContactCategoryRequest", categoryName.Value),
					canCreateContactRequest ? "Sprites.ContactIcons.Inquiry" : "Sprites.ContactIcons.AlreadyAdded");
			}
		}
	}
}
