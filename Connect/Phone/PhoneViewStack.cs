/*
 * Keeps the "Phone" view stack in step with the focused contact. Each value of
 * ContactService.FocusContact is mapped to a new view model, which is passed to Load.
 */
using System;
using UniRx;
using Zenject;
using UnityEngine;
using Connect.GUISupport;
using Connect.Utilities;
using Connect.Contacts;
using Connect.Common;
using Connect.Contacts.Types;
using Connect.MessengerNetwork;
using Connect.MessengerNetwork.Models;
using Connect.Phone.ViewModels;

namespace Connect.Phone
{
    public class PhoneViewStack : ViewStack
    {
        [Inject]
        IContactService ContactService;

        [Inject]
        InactivePhone.Builder InactivePhoneBuilder;

        [Inject]
        WebRTCPhone.Builder WebRTCPhoneBuilder;

        public PhoneViewStack() : base("Phone"){}

        /// <summary>
        /// Zenject calls this after injection, so ContactService and both builders are set before
        /// the subscription starts.
        /// </summary>
        [Inject]
        void Init()
        {
            ContactService.FocusContact
                .Select(focusContact =>
            {
                // A contact with a ConnectUserID gets a WebRTCPhone built for that ID. A null
                // contact, or one without the ID, gets an InactivePhone. The cast gives both
                // branches the common ViewModel type.
                return focusContact?.ConnectUserID != null ?
                    (ViewModel) WebRTCPhoneBuilder.Build(focusContact.ConnectUserID.Value) :
                    InactivePhoneBuilder.Build();
            })
            .Subscribe(Load);
        }
    }
}
