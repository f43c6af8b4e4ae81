/*
 * Keeps the letter view stack, the focused contact and the messenger's active conversation in
 * step. Initialize first loads the chat overview. Each non-null active conversation then pushes a
 * conversation view. Each view model the stack emits either clears the active conversation or
 * looks up that partner's contact to request focus. Each focused contact is turned into a
 * conversation that becomes active, which closes the loop.
 */
using UnityEngine;
using Zenject;
using UniRx;
using UnityEngine.UI.ProceduralImage;

using Connect.Letter.ViewModels;

using Connect.GUISupport;
using Connect.Common.Interfaces;
using Connect.Contacts;
using Connect.MessengerNetwork;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Shared.ProtoMessages.Chat;

using Connect.Contacts.Types;

namespace Connect.Letter
{
	public class LetterViewStack : ViewStack, IInitializePostLogin
	{
		[Inject] IContactService ContactService;
		[Inject] IMessengerNetworkService MessageService;
		[Inject] LetterChatOverview.Builder LetterChatOverviewBuilder;
		[Inject] ActiveConversation.Builder ActiveConversationBuilder;

		public LetterViewStack () : base ("Letter") {}

		public void Initialize ()
		{
			//- Load LetterChatOverview, then ActiveConversation whenever a conversation becomes active, and focus its contact
			Load (LetterChatOverviewBuilder.Build ());
			MessageService.ActiveConversation
				.WhereNotNull ()
				.Subscribe (
				    activeConversation => Load (ActiveConversationBuilder.Build (activeConversation))
				);
			this.Subscribe (
				vm =>
				{
					ActiveConversation activeConversation = vm as ActiveConversation;
					ContactInfo contactInfo = null;
					// Any view model that is not an ActiveConversation, such as the overview,
					// clears the active conversation and passes a null contact to
					// RequestFocusContact.
					if (activeConversation == null) {
						// Setting null here loads no view, because the WhereNotNull above filters
						// it out.
						MessageService.ActiveConversation.Value = null;
					} else {
						// open contact details
						contactInfo = ContactService.GetContactInfo (activeConversation.ChatPartner.NetworkUser);
					}
					ContactService.RequestFocusContact (UnityBridge.Provider.FocusObject.CONTACTS, contactInfo);
				}
			);
			//- and the other way round: a contact in focus (its profile opened) is the one the letter writes to
			ContactService.FocusContact
				.WhereNotNull ()
				.Select (contactInfo => MessageService.GetOrCreateConversationWithUser (contactInfo.NetworkUserInfos [0].NetworkUser))
				.WhereNotNull ()
				.Subscribe (conversation => MessageService.ActiveConversation.Value = conversation);


		}

	}
}
