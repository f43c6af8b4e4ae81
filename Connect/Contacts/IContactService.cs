/*
 * Declares the contact API: an observable contact list with add, remove and category edits, a
 * focus contact chosen per focus object, and observable contact requests created from a connect
 * user ID.
 */
using System;
using System.Collections.Generic;
using Connect.Contacts.Types;
using Connect.UnityBridge.Provider;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Utilities.Collections;
using UniRx;

namespace Connect.Contacts
{
	 public interface IContactService
	{
		IReadOnlyReactiveList<ContactInfo> Contacts { get; }
		void AddContact(Common.NetworkUser networkUser, params ContactCategoryType[] assignToCategories);
		void RemoveContact(Guid clientContactID);
		/// <summary>
		/// Each pair names a category and whether the contact should be in it.
		/// </summary>
		void SetContactCategories(Guid clientContactID, params KeyValuePair<ContactCategoryType, bool>[] categories);

		IReadOnlyReactiveProperty<ContactInfo> FocusContact { get; }
		void RequestFocusContact(FocusObject focusObject, ContactInfo contactInfo);

		IReadOnlyReactiveProperty<ContactRequestInfo[]> ContactRequests { get; }
		void CreateContactRequest(Guid connectUserID, ContactCategoryType contactCategoryType);
	}
}
