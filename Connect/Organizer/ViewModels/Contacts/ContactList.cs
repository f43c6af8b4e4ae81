/*
 * Builds the contacts page model: category filter tabs, a header button that turns into a filter
 * text box, the filtered contact entries, a count of pending contact requests and commands that
 * open the search and requests pages on the organizer view stack. The filter text property is
 * shared by the input and GetEntries, so typing drives filtering. GetEntries combines the contact
 * list, the selected categories and the throttled text into one array, and the constructor feeds
 * every such array into a paged collection. Header clicks also fire a quest trigger.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UniRx;
using Connect.Contacts;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.GUISupport;
using Connect.GUISupport.FormElements;
using Connect.Utilities;
using Connect.Utilities.Collections;
using Connect.Utilities.ExtensionMethods;
using Connect.Translation;
using Zenject;
using Connect.TutorBot;
using Connect.Common;
using Connect.Contacts.Types;
using Connect.Extensions.UniRx;
using Connect.Organizer.Types;
using Connect.Organizer.Internal;

namespace Connect.Organizer.ViewModels.Contacts
{
	public class ContactList : OrganizerPageModel, IContactCategoryTabInteractor
	{
		/// <summary>
		/// Used as the page size of PagableEntries.
		/// </summary>
		public const int PageSize = 50;

        public override OrganizerPageIndex PageIndex => new OrganizerPageIndex(OrganizerTabType.Contacts);

        public ContactCategoryTab[] CategoryTabs { get; }
		public FormElementLabelButton HeaderButton { get; }
        public FormElementInput FilterInput { get; }
        public IReadOnlyReactiveProperty<ContactListEntry[]> Entries { get; }
        public IReadOnlyPagableReactiveCollection<ContactListEntry> PagableEntries { get; }
        public ReactiveProperty<int> NumOfContactRequests { get; }
        public ReactiveCommand OpenContactSearchCommand { get; }
        public ReactiveCommand OpenContactRequestsCommand { get; }


        public ContactList(ContactCategoryTab[] categoryTabs, FormElementLabelButton headerButton, FormElementInput filterInput,
			IReadOnlyReactiveProperty<ContactListEntry[]> entries, ReactiveProperty<int> numOfContactRequests,
			ReactiveCommand openContactSearchCommand, ReactiveCommand openContactRequestsCommand)
		{
			this.CategoryTabs = categoryTabs;
			this.HeaderButton = headerButton;
			this.FilterInput = filterInput;
			this.Entries = entries;
            this.NumOfContactRequests = numOfContactRequests;
			this.OpenContactSearchCommand = openContactSearchCommand;
			this.OpenContactRequestsCommand = openContactRequestsCommand;

			// Fires in addition to the show and hide handling that GetFilterInput attaches to the
			// same command.
			this.HeaderButton.ClickCommand
				.Subscribe(_ => QuestTrigger.ContactFilterButtonCLicked.Execute());

			// Each new Entries array is handed to LoadItems, so the paged collection always
			// reflects the latest filtered result.
			PagableEntries = new PagableReactiveCollection<ContactListEntry>(ContactList.PageSize, 25)
				.Also((prc) => Entries.Subscribe(prc.LoadItems));

		}

		internal class Builder
		{
			[Inject] IContactService ContactService = default;
			[Inject] OrganizerViewStack OrganizerViewStack = default;

			[Inject] ContactListEntry.Builder ContactListEntryModelBuilder = default;
			[Inject] ContactSearch.Builder ContactSearchBuilder = default;
			[Inject] ContactRequests.Builder ContactRequestsBuilder = default;
			[Inject] ContactCategoryTab.Builder ContactCategoryTabBuilder = default;

			[Inject] UIStateRepository UIStateRepository = default;

			public ContactList Build()
			{
				// Starts empty so no text filter applies until the user types.
				var filterText = new ReactiveProperty<string>("");
				// Created before the input because GetFilterInput needs it to swap visibility
				// between the two.
				var headerButton = GetHeaderButton();

				return new ContactList(
					GetContactCategoryTabs(),
					headerButton,
					GetFilterInput(headerButton, filterText),
					GetEntries(filterInputText: filterText),
                    GetNumOfContactRequests(),
					GetOpenContactSearchCommand(),
					GetOpenContactRequestsCommand()
				);
			}

            ContactCategoryTab[] GetContactCategoryTabs()
            {
                // The contact list uses its own ContactListFilters set, separate from the chat
                // overview's, and each toggle also fires a quest trigger.
                return EnumUtils.AsArray<ContactCategoryType>().Select(cat =>
                {
                    return ContactCategoryTabBuilder.Build(
                        cat: cat,
                        label: null,
                        filterIsChecked: UIStateRepository.ContactListFilters.Contains(cat).ToReactiveProperty(),
                        badgeNumber: null,
                        action: () =>
                        {
                            UIStateRepository.ContactListFilters.Toggle(cat);
                            QuestTrigger.ContactsWasFilteredUsingCategory.Execute();
                        });
                }).ToArray();
            }

			FormElementLabelButton GetHeaderButton()
			{
				return new FormElementLabelButton(
					buttonText: Translator.tr2(R.ContactListTitle)
				);
			}

			FormElementInput GetFilterInput(FormElementButton headerButton, ReactiveProperty<string> filterText)
			{
				var input = new FormElementInput(filterText);

				// Clicking the title swaps it for the input and focuses the input so the user can
				// type at once.
				headerButton.ClickCommand.Subscribe(_ =>
				{
					headerButton.Hide();
					input.Show();
					input.HasFocus.Value = true;
				});

				input.HasFocus.Subscribe(focus =>
				{
					// When focus is lost with empty text, the title comes back; with text such as
					// "ann" still entered, the input stays visible so the active filter remains
					// shown.
					if (focus || filterText.Value != "") return;
					headerButton.Show();
					input.Hide();
				});

				return input;
			}

			IReadOnlyReactiveProperty<ContactListEntry[]> GetEntries(ReactiveProperty<string> filterInputText)
			{
				// Every new contact list rebuilds all entries, each built from the whole list and
				// its index.
				var modelList = ContactService.Contacts
					.Select(infos => Enumerable.Range(0, infos.Count)
						.Select(index => ContactListEntryModelBuilder.Build(infos, index)
					).ToArray());

				// CombineLatest emits only after all three sources have emitted, and the text
				// passes only after 200 ms without typing, so Entries stays an empty array until
				// then.
				return Observable.CombineLatest(modelList, UIStateRepository.ContactListFilters, filterInputText.Throttle(TimeSpan.FromMilliseconds(200)),
					(ContactListEntry[] entries, HashSet<ContactCategoryType> filterCategories, string filterText) =>
					{
						var filteredModelList = entries.AsEnumerable();
						
						// An empty category set keeps all entries; otherwise an entry needs at
						// least one selected category.
						if (filterCategories.Any())
						{
							filteredModelList = filteredModelList.Where(entry =>
								entry.AssignedCategories.Value.Intersect(filterCategories).Any());
						}

						if (filterText != "")
						{
							// Matching is case-insensitive and by word prefix: "ann" matches "Mary
							// Annabel" but not "Joanna".
							filterText = filterText.ToLower();

							filteredModelList = filteredModelList.Where((entry) =>
							{
								var name = entry.Name.Value.ToLower();
								// Only single spaces separate words, so other whitespace stays
								// inside a word.
								var nameWords = name.Split(' ');

								return nameWords.Any((word) => word.StartsWith(filterText));
							});
						}

						return filteredModelList.ToArray();
					}
                ).ToReactiveProperty(new ContactListEntry[0]);
			}

			ReactiveProperty<int> GetNumOfContactRequests()
			{
                // Updates with every new array of contact requests.
                return ContactService.ContactRequests.Select(arr => arr.Length).ToReactiveProperty();
			}

			ReactiveCommand GetOpenContactSearchCommand()
			{
				// Passes the builder method itself rather than a built page to the view stack's
				// load command.
				return OrganizerViewStack.CreateLoadCommand(ContactSearchBuilder.Build);
			}

			ReactiveCommand GetOpenContactRequestsCommand()
			{
				return OrganizerViewStack.CreateLoadCommand(ContactRequestsBuilder.Build);
			}
		}
	}
}
