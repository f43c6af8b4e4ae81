/*
 * Declares the read-only surface of one contact row, with properties set only inside the class,
 * plus the injected services its partial Builder uses.
 */
using System;
using UniRx;
using UnityEngine;
using Connect.Common;
using Connect.GUISupport;
using Connect.Extensions;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Utilities.Collections;
using Connect.Translation;
using Connect.UnityBridge.Provider;
using Zenject;
using Connect.MessengerNetwork;
using Connect.MessengerNetwork.Models;
using Connect.Contacts.Types;
using Connect.Items.Types;
using Connect.Utilities.ExtensionMethods;
using Connect.Organizer.Internal;
using ReactiveExtensions = Connect.Utilities.ExtensionMethods.Reactive.Extensions;


namespace Connect.Organizer.ViewModels.Contacts {
	public partial class ContactListEntry : ViewModel
	{
		public Guid ClientContactID { get; private set; }
		/// <summary>
		/// ContactList's text filter lowercases this and matches its space-separated words by
		/// prefix.
		/// </summary>
		public IReadOnlyReactiveProperty<string> Name { get; private set; }
		public ScaledTextureLoader Photo { get; private set; }
		/// <summary>
		/// ContactList's category filter intersects this with the selected categories.
		/// </summary>
		public IReadOnlyReactiveProperty<ContactCategoryType[]> AssignedCategories { get; private set; }
		public IReadOnlyReactiveProperty<string> LastOnlineTextLine1 { get; private set; }
		public IReadOnlyReactiveProperty<string> LastOnlineTextLine2 { get; private set; }
		public IReadOnlyReactiveProperty<string> LastMessageContent { get; private set; }
		public IObservable<Sprite[]> MessengerIcons { get; private set; }
		public string[] MessengerIDs { get; private set; }
		public ReactiveCommand OpenProfileCommand { get; private set; }



		internal partial class Builder
		{
			[Inject] IMessengerNetworkService MessengerNetworkService = default;
			[Inject] INetworkSpriteProvider NetworkSpriteProvider = default;
			[Inject] OrganizerViewStack OrganizerViewStack = default;
			[Inject] ClientContactProfile.Builder ClientContactProfileBuilder = default;
		}
	}
}
