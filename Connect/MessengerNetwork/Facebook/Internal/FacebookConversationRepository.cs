/*
 * Keeps the Facebook conversations known to the app, indexed by thread id and by chat partner.
 * Each newly built conversation is published on a replaying stream, so late subscribers still
 * receive every one. Synchronize must run first, because it stores the plugin that every fetch
 * goes through; it loads one page and then starts a polling loop. Each poll walks the server's
 * conversation list from index zero, one item at a time, updating or adding conversations. The
 * walk stops at the end of the list, at an ignored thread or at a thread with nothing new, and the
 * time of the last change sets the next poll's delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.MessengerNetwork.Facebook.Models;
using Connect.MessengerNetwork.Interfaces;
using Connect.MessengerNetwork.Types;
using Connect.Utilities;
using Connect.MultiMessenger.Protobuf;
using UniRx;
using Zenject;
using Connect.Logging;
using Connect.Utilities.ExtensionMethods.Reactive;

namespace Connect.MessengerNetwork.Facebook.Internal
{
	class FacebookConversationRepository
	{
		public IObservable<IConversation> Conversations => _conversations;

		/// <summary>
		/// Thread ids whose conversation failed to build; they still count toward the paging
		/// offset, and polls skip them.
		/// </summary>
		private readonly HashSet<string> _ignoredConversationIDs = new HashSet<string>();

		private readonly Dictionary<string, FacebookConversation> _conversationByThreadFbId = new Dictionary<string, FacebookConversation>();
		/// <summary>
		/// Filled both by registration and by GetConversationWithUser, whose lazily built
		/// conversations are not published on the stream.
		/// </summary>
		private readonly Dictionary<string, FacebookConversation> _conversationByNetworkUserID = new Dictionary<string, FacebookConversation>();
		private readonly ReplaySubject<IConversation> _conversations = new ReplaySubject<IConversation>();

		private DateTime _lastUpdateTime = DateTime.MinValue;

		[Inject] private FacebookConversation.Builder FacebookConversationBuilder;
		[Inject] private FacebookUserRepository FacebookUserRepository;

		private FacebookPlugin FacebookPlugin;

		/// <summary>
		/// Reuses a known conversation, else builds one from the user repository; returns null when
		/// that user is unknown too.
		/// </summary>
		public IConversation GetConversationWithUser (string networkUserID)
		{
			if (_conversationByNetworkUserID.TryGetValue (networkUserID, out var conversation)) return conversation;

			var userInfo = FacebookUserRepository.GetUserInfo (networkUserID);
			if (userInfo == null) return null;

			conversation = FacebookConversationBuilder.Build (userInfo.NetworkUserID, userInfo);
			_conversationByNetworkUserID [networkUserID] = conversation;

			return conversation;
		}

		public IObservable<Unit> LoadMoreConversations ()
		{
			// Failed and registered threads together count the items already consumed: 2 ignored
			// plus 48 registered fetch the next 50 starting at offset 50.
			var offset = _ignoredConversationIDs.Count + _conversationByThreadFbId.Count;
			return FacebookPlugin.GetConversations (offset, 50)
				.SelectMany (res => res.Conversation)
				.Do(CreateAndRegisterConversation)
				.CompleteAsUnit ();
		}

		public IObservable<Unit> Synchronize (FacebookPlugin plugin)
		{
			FacebookPlugin = plugin;

			return LoadMoreConversations ()
				.DoOnCompleted (ScheduleUpdate);
		}

		private void ScheduleUpdate ()
		{
			// decide on the time with which we poll for updated conversations, based on recent activity
			var minutes = DateTime.UtcNow.Subtract (_lastUpdateTime).TotalMinutes < 2 ? 1.0F : 5.0F;

			// A change 30 seconds ago gives 1 minute (60 s); no change in the last 2 minutes, or
			// none ever, since _lastUpdateTime starts at MinValue, gives 5 minutes (300 s).
			Timer.Seconds (minutes * 60, () => {

				// check for updated conversations, then schedule the next poll
				UpdateConversations (0)
					.Subscribe (ScheduleUpdate);

			});
		}

		private IObservable<Unit> UpdateConversations (int ind)
		{
			// resync, else finish
			return FacebookPlugin.Status.Value != MessengerNetworkStatus.Online
				? Observable.ReturnUnit ()
				: FacebookPlugin.GetConversations (ind, 1)
					.SelectMany (res => res.Conversation)
					.DefaultIfEmpty(null)
					.Then (c => {

						// if empty, we've reached the end
						if (c == null) return Observable.ReturnUnit ();

						// don't add to inbox and don't notify about update
						if (_ignoredConversationIDs.Contains (c.ConversationId)) return Observable.ReturnUnit ();

						// update or register new conversation
						if (_conversationByThreadFbId.TryGetValue (c.ConversationId, out var conversation)) {
							// A thread with no new messages ends the walk here, so later indices
							// are not fetched in this poll and _lastUpdateTime stays unchanged.
							if (!conversation.TryLoadNewMessages (c)) return Observable.ReturnUnit ();
						} else {
							CreateAndRegisterConversation (c);
						}

						_lastUpdateTime = DateTime.UtcNow;
						// Reached only after a change, so the recursion moves on to the next
						// index, and the fresh timestamp shortens the next polling delay.
						return UpdateConversations (ind + 1);
					});
		}

		private void CreateAndRegisterConversation (Conversation c)
		{
			try {
				var conversation = FacebookConversationBuilder.Build (c);

				_conversationByThreadFbId [c.ConversationId] = conversation;
				_conversationByNetworkUserID [conversation.ChatPartner.NetworkUserID] = conversation;

				_conversations.OnNext (conversation);
			} catch (Exception e) {
				// Recording the id keeps the paging offset moving past this thread and makes polls
				// skip it.
				_ignoredConversationIDs.Add (c.ConversationId);

				Log.Warning ("Error loading FacebookConversation: {0} ({1} participants)", 
					e.Message, c.UserIds.Count);
			}
		}
	}
}
