/*
 * Drives the Facebook login and the initial load through the MultiMessenger gateway, with a status
 * that moves from uninitialized to synchronizing and then to online or offline. A successful login
 * loads users first and then conversations. Credentials can be kept in Android preferences and are
 * used for an automatic login once injection completes; without that optional plugin nothing is
 * stored or read.
 */
using System;
using Connect.MessengerNetwork.Helpers;
using Connect.MessengerNetwork.Interfaces;
using Connect.MessengerNetwork.Types;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.NativePluginInteraction.Plugins;
using UniRx;
using Zenject;
using UnityEngine;

namespace Connect.MessengerNetwork.Facebook.Internal {
	class FacebookPlugin : MultiMessengerPluginGateway {
		public ReactiveProperty<MessengerNetworkStatus> Status { get; }
		public IReadOnlyReactiveProperty<bool> IsLoggedIn { get; }

		[InjectOptional] private AndroidPreferencesPlugin AndroidPreferencesPlugin;
		[Inject] private FacebookUserRepository FacebookUserRepository;
		[Inject] private FacebookConversationRepository FacebookConversationRepository;

		public FacebookPlugin () : base ("FACEBOOK")
		{
			Status = new ReactiveProperty<MessengerNetworkStatus> (MessengerNetworkStatus.Uninitialized);
			// True only while the status is Online.
			IsLoggedIn = Status.Is (MessengerNetworkStatus.Online).ToReactiveProperty ();
		}

		public IObservable<Unit> Synchronize (string username, string password, bool saveCredentials)
		{
			Status.Value = MessengerNetworkStatus.Synchronizing;

			return TryLogin (username, password)
				.Then (success => {
					// A failed login also erases any stored credentials, so the next start does
					// not retry them.
					if (!success) {
						Status.Value = MessengerNetworkStatus.Offline;
						ClearCredentials ();
						return Observable.ReturnUnit ();
					}

					if (saveCredentials)
						SaveCredentials (username, password);

					var loadUsers = FacebookUserRepository.Synchronize (this);
					var loadConversations = FacebookConversationRepository.Synchronize (this);
					// Conversations follow the users through ContinueWith, and only their
					// completion marks the plugin Online.
					return loadUsers.ContinueWith (() => loadConversations)
						.DoOnCompleted (() => Status.Value = MessengerNetworkStatus.Online);
				})
				.CompleteAsUnit ();
		}

		/// <summary>
		/// Runs once after injection; the stored pair is used only when both values are non-empty,
		/// and it is not saved again because it came from storage.
		/// </summary>
		[Inject]
		private void LoginOnStart ()
		{
			if (AndroidPreferencesPlugin == null) return;
			
			Observable.Zip (
				AndroidPreferencesPlugin.ReadValue ("FacebookPlugin.Credentials.Username"),
				AndroidPreferencesPlugin.ReadValue ("FacebookPlugin.Credentials.Password"),
				(username, password) => new {username, password}
			)
				.Where (t => t.username.NotNullOrEmpty () && t.password.NotNullOrEmpty ())
				.Then (t => Synchronize (t.username, t.password, false))
				.Subscribe ();
		}

		public void SaveCredentials (string username, string password)
		{
			if (AndroidPreferencesPlugin == null) return;

			AndroidPreferencesPlugin.WriteValue ("FacebookPlugin.Credentials.Username", username);
			AndroidPreferencesPlugin.WriteValue ("FacebookPlugin.Credentials.Password", password);
		}

		public void ClearCredentials ()
		{
			if (AndroidPreferencesPlugin == null) return;

			// Empty values fail the non-empty check in LoginOnStart, which turns automatic login
			// off.
			AndroidPreferencesPlugin.WriteValue ("FacebookPlugin.Credentials.Username", "");
			AndroidPreferencesPlugin.WriteValue ("FacebookPlugin.Credentials.Password", "");
		}
	}
}
