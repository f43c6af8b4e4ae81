/*
 * Wraps one incoming contact request as a list entry. The builder copies the requester's name and
 * photo, the requested category, and the accept and reject commands straight from
 * ContactRequestInfo, so what accepting or rejecting does is decided there.
 */
using Connect.Contacts.Types;
using Connect.GUISupport;
using Connect.Shared.ProtoMessages.Contacts;
using UniRx;

namespace Connect.Organizer.ViewModels.Contacts
{
	public class ContactRequestEntry : ViewModel
	{
		public IReadOnlyReactiveProperty<string>  Name                { get; }
		public ScaledTextureLoader                Photo               { get; }
		public ContactCategoryType                ContactCategory     { get; }

		public ReactiveCommand AcceptCommand { get; }
		public ReactiveCommand RejectCommand { get; }

		public ContactRequestEntry (IReadOnlyReactiveProperty<string> name, ScaledTextureLoader photo,
			ContactCategoryType contactCategory, ReactiveCommand acceptCommand, ReactiveCommand rejectCommand)
		{
			Name = name;
			Photo = photo;
			ContactCategory = contactCategory;

			AcceptCommand = acceptCommand;
			RejectCommand = rejectCommand;
		}

		internal class Builder
		{
			/// <summary>
			/// Has no injected fields and keeps no state; each call only repackages the given
			/// request.
			/// </summary>
			public ContactRequestEntry Build(ContactRequestInfo requestInfo)
			{
				return new ContactRequestEntry(requestInfo.Requester.Name, requestInfo.Requester.Photo,
					requestInfo.ContactCategoryType, requestInfo.AcceptCommand, requestInfo.RejectCommand);
			}
		}
	}
}
