/*
 * Holds one incoming contact request for display: the requester, the requested category and
 * commands to accept or reject it, whose effects are set by whoever creates it.
 */
using System;
using UniRx;
using Connect.MessengerNetwork.Models;
using Connect.Shared.ProtoMessages.Contacts;

namespace Connect.Contacts.Types
{
    public class ContactRequestInfo
    {
        /// <summary>
        /// Internal so only this assembly sees the ID tying the request to its stored row.
        /// </summary>
        internal Guid ClientContactRequestID { get; }
        public NetworkUserInfo Requester { get; }
        public ContactCategoryType ContactCategoryType { get; }
        public ReactiveCommand AcceptCommand { get; }
        public ReactiveCommand RejectCommand { get; }

        public ContactRequestInfo(Guid clientContactRequestID, NetworkUserInfo requester, ContactCategoryType contactCategoryType, ReactiveCommand acceptCommand, ReactiveCommand rejectCommand)
        {
            this.ClientContactRequestID = clientContactRequestID;
            this.Requester = requester;
            this.ContactCategoryType = contactCategoryType;

            this.AcceptCommand = acceptCommand;
            this.RejectCommand = rejectCommand;
        }
    }
}
