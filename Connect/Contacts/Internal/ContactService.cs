/*
 * Implements the contact service by forwarding each member to one of three injected parts: the
 * contact system for the contact list and its edits, the focus switcher for the focused contact,
 * and the request system for contact requests. It keeps no state of its own.
 */
using Connect.Utilities.Collections;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Common;
using Connect.Contacts.Types;
using Connect.UnityBridge.Provider;
using Zenject;
using UniRx;

namespace Connect.Contacts.Internal
{
    public class ContactService : IContactService
    {
        [Inject]
        private ContactSystem ContactSystem;
        [Inject]
        private FocusContactSwitcher FocusContactSwitcher;
        [Inject]
        private ContactRequestSystem ContactRequestSystem;

        public IReadOnlyReactiveList<ContactInfo> Contacts => this.ContactSystem.Contacts;
        public void AddContact(NetworkUser networkUser, ContactCategoryType[] assignToCategories) => this.ContactSystem.AddContact(networkUser, assignToCategories);
        public void RemoveContact(System.Guid clientContactID) => this.ContactSystem.RemoveContact(clientContactID);
        public void SetContactCategories(System.Guid clientContactID, System.Collections.Generic.KeyValuePair<ContactCategoryType, bool>[] categories) => this.ContactSystem.SetContactCategories(clientContactID, categories);

        /// <summary>
        /// The switcher object itself is exposed as the read-only focus property.
        /// </summary>
        public IReadOnlyReactiveProperty<ContactInfo> FocusContact => this.FocusContactSwitcher;
        public void RequestFocusContact(FocusObject focusObject, ContactInfo contactInfo) => this.FocusContactSwitcher.Request(focusObject, contactInfo);

        public IReadOnlyReactiveProperty<ContactRequestInfo[]> ContactRequests => this.ContactRequestSystem.Requests;
        /// <summary>
        /// Only sends the request; incoming requests appear through ContactRequests.
        /// </summary>
        public void CreateContactRequest(System.Guid connectUserID, ContactCategoryType contactCategoryType) => this.ContactRequestSystem.CreateRequest(connectUserID, contactCategoryType);
    }
}
