/*
 * Builds the contact-requests page: a translated header plus an entry array that follows
 * ContactService.ContactRequests.
 */
using Connect.Contacts;
using Connect.GUISupport;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.TutorBot;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.Translation;
using UniRx;
using Zenject;

namespace Connect.Organizer.ViewModels.Contacts
{
	public class ContactRequests : StackedViewModel
	{
		public IReadOnlyReactiveProperty<string>                       LocalizedHeaderText { get; }
		public IReadOnlyReactiveProperty<ContactRequestEntry[]>        Entries             { get; }

		public ContactRequests(IReadOnlyReactiveProperty<string> localizedHeaderText, IReadOnlyReactiveProperty<ContactRequestEntry[]> entries)
		{
			Entries = entries;
			LocalizedHeaderText = localizedHeaderText;
		}

		internal class Builder
		{
			[Inject] private IContactService ContactService;
			[Inject] private ContactRequestEntry.Builder ContactRequestEntryBuilder;

			public ContactRequests Build()
			{
				// Fires on every Build, that is, each time this page is created.
				QuestTrigger.ContactRequestsWindowEntered.Execute();

				// Each emitted request list is mapped element by element into entries. Until the
				// first emission the property holds an empty array, so the view starts with an
				// empty list rather than no value.
				ReactiveProperty<ContactRequestEntry[]> entries = ContactService.ContactRequests.SelectEach(ContactRequestEntryBuilder.Build).ToReactiveProperty(new ContactRequestEntry[0]);

				return new ContactRequests(Translator.tr2(R.ContactRequests), entries);
			}
		}
	}
}
