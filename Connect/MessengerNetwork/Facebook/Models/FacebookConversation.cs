/*
 * Models a Facebook chat as an IConversation whose state and commands are all assembled by the
 * nested Builder. Build creates ConversationProperties for the local user, loads up to 50 of the
 * newest messages at once when a message count is known, and wires commands that page older
 * messages, send text and mark everything read through FacebookPlugin. The closures share the
 * captured total and unloaded counters, which tryLoadNewMessages compares against server updates
 * to fetch only the difference. Messages come from FacebookMessage.Builder and are dropped if
 * their ConversationIndex is already present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.GUISupport;
using Connect.MessengerNetwork.Helpers;
using Connect.MessengerNetwork.Interfaces;
using Connect.MessengerNetwork.Facebook.Internal;
using Connect.MessengerNetwork.Types;
using Connect.Utilities;
using Connect.Utilities.Collections;
using Connect.Utilities.Collections.Interfaces;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.MultiMessenger.Protobuf;
using Connect.NativePluginInteraction.Plugins;
using Connect.Translation;
using UniRx;
using Zenject;
using Conversation = Connect.MultiMessenger.Protobuf.Conversation;
using IMessage = Connect.MessengerNetwork.Interfaces.IMessage;

namespace Connect.MessengerNetwork.Facebook.Models
{
	internal class FacebookConversation : IConversation
	{
		public IUserInfo ChatPartner { get; }
		public IReadOnlyReactiveDeque<IMessage> Messages { get; }
		public IReadOnlyReactiveProperty<IMessage> MyLastMessage { get; }
		public IReadOnlyReactiveProperty<IMessage> TheirLastMessage { get; }
		public IReadOnlyReactiveProperty<ConversationStatus> ConversationStatus { get; }
		public ReactiveCommand LoadOlderMessagesCommand { get; }
		public ReactiveCommand MarkAsReadCommand { get; }
		public ReactiveCommand<string> SendTextMessageCommand { get; }
		public Func<Conversation, bool> TryLoadNewMessages { get; }

		/// <summary>
		/// This is expression-bodied, so each read creates a new disabled command and no image
		/// sending is possible.
		/// </summary>
		public ReactiveCommand<URL> SendImageCommand => Command.CreateDisabled<URL>();
		/// <summary>
		/// Special payloads are unsupported, and this always returns null, so callers must check
		/// before executing.
		/// </summary>
		public ReactiveCommand<Google.Protobuf.IMessage> SendSpecialPayloadCommand => null;

		public FacebookConversation(IUserInfo chatPartner, IReadOnlyReactiveDeque<IMessage> messages, IReadOnlyReactiveProperty<IMessage> myLastMessage, 
			IReadOnlyReactiveProperty<IMessage> theirLastMessage, IReadOnlyReactiveProperty<ConversationStatus> conversationStatus, 
			ReactiveCommand loadOlderMessagesCommand, ReactiveCommand markAsReadCommand, ReactiveCommand<string> sendTextMessageCommand, 
			Func<Conversation, bool> tryLoadNewMessages)
		{
			ChatPartner = chatPartner;
			Messages = messages;
			MyLastMessage = myLastMessage;
			TheirLastMessage = theirLastMessage;
			ConversationStatus = conversationStatus;
			LoadOlderMessagesCommand = loadOlderMessagesCommand;
			MarkAsReadCommand = markAsReadCommand;
			SendTextMessageCommand = sendTextMessageCommand;
			TryLoadNewMessages = tryLoadNewMessages;
		}

		internal class Builder
		{
			[Inject] private FacebookUserRepository FacebookUserRepository;
			[Inject] private FacebookPlugin FacebookPlugin;
			[Inject] private FacebookMessage.Builder FacebookMessageBuilder;
			[InjectOptional] private AndroidToastPlugin AndroidToastPlugin;

			/// <summary>
			/// messageCount is the server's total for the chat. When it is null, nothing is loaded
			/// up front and paging of older messages stays enabled until a fetch comes back empty.
			/// </summary>
			public FacebookConversation Build(string conversationId, IUserInfo chatPartner, int? messageCount = null)
			{
				var props = ConversationProperties.Create(FacebookUserRepository.LocalUser);

				int? messageCountTotal = messageCount;
				int? messageCountUnloaded = null;

				if (messageCount != null)
				{
					messageCountTotal = messageCount;
					// Example: with 120 messages, 50 load now and 70 are recorded as unloaded.
					// With 30 messages, all 30 load and 0 are unloaded, which disables the
					// older-messages command.
					var startMessages = Math.Min(50, messageCountTotal.Value);
					messageCountUnloaded = messageCountTotal - startMessages;
					// LoadMessages is a local function declared at the end of Build and captures
					// the same props and conversationId.
					LoadMessages(startMessages);
				}

				// This flag is the command's enabled state; it starts true unless the known
				// backlog is already zero.
				var hasOlderMessages = new ReactiveProperty<bool>(messageCountUnloaded == null || messageCountUnloaded > 0);
				var loadOlderMessagesCommand = Command.Create(hasOlderMessages, delegate
				{
					const int LoadCount = 50;
					// The first message in the deque serves as the paging cursor. If the deque is
					// empty this is null and no before bound is passed; if its time is unset, now
					// is used.
					var beforeTimestamp = props.Messages.FirstOrDefault()?.TimeSent?.Value.GetValueOrDefault(DateTime.UtcNow);

					return FacebookPlugin.GetMessages(conversationId, LoadCount, beforeTimestamp)
						.Select(x => x.Message)
						.Do(delegate (List<MultiMessenger.Protobuf.Message> messages) 
						{
							if (messages.Count == 0)
								hasOlderMessages.Value = false;
							// Lifted int? arithmetic: when the unloaded count was never known it
							// stays null here.
							messageCountUnloaded -= messages.Count;

							// The batch is reversed before each message is handed to
							// AddOldMessageCommand, so messages reach the deque in the opposite
							// order from the one the plugin returned.
							messages.Reverse();
							messages.Select(FacebookMessageBuilder.Build)
								.ForEach(delegate (IMessage m) { props.AddOldMessageCommand.Execute(m); });
						});
				});

				var sentByConnectSpamFrequency = TimeSpan.FromDays(2);
				// Replays every existing and future message, keeping the newest TimeSent among the
				// local user's messages; it starts at DateTime.MinValue, so an empty chat counts
				// as long ago.
				var lastSpamTime = props.Messages.ObserveAddAndReplay().Select(ae => ae.Value)
					.Where(m => m.Sender == FacebookUserRepository.LocalUser).Select(m => m.TimeSent.Value.Value)
					.Max(DateTime.MinValue)
					.ToReactiveProperty();

				// Send text message
				var sendTextMessageCommand = Command.Create<string>(delegate (string text)
				{
					// The tag is appended at most once per two days, when the local user's newest
					// message is older than that.
					if (DateTime.UtcNow.Subtract(lastSpamTime.Value) > sentByConnectSpamFrequency)
						text += "\n(sent by connect)";

					// DefaultIfEmpty(null) turns a send that completes without a result into null.
					// On success only the single newest message is refetched; on failure a toast
					// shows, but only if the optional toast plugin was bound.
					FacebookPlugin.SendMessage(conversationId, text)
						.DefaultIfEmpty(null)
						.Subscribe(delegate (SendMessageResult result)
						{
							if (result != null)
								LoadMessages(1);
							else
								AndroidToastPlugin?.ShowToast(Translator.tr("R.CantDoThatWhenOffline"));
						});
				});

				// Loading more messages
				Func<Conversation, bool> tryLoadNewMessages = delegate (Conversation cUpdate)
				{
					// Not enough new messages
					if (messageCountTotal != null && cUpdate.MessageCount <= messageCountTotal)
						return false;

					// This point is reached only when the count was unknown or grew, and the new
					// total is stored so later updates compare against it.
					messageCountTotal = cUpdate.MessageCount;
					var loadedSinceLastNotice = messageCountTotal - messageCountUnloaded;
					var loadedCount = props.Messages.Count;
					// Example: built with 120 (70 unloaded) and 50 loaded, an update of 123 gives
					// 123 - 70 = 53 expected, minus 50 loaded, so 3 are fetched. A null unloaded
					// count makes this null, and 50 are fetched instead.
					var newMessageCount = loadedSinceLastNotice - loadedCount;
					LoadMessages(newMessageCount ?? 50);

					return true;
				};

				//-------------------
				//       Mark as read
				//-------------------
				props.MarkAllAsReadCommand
					.ThrottleFrame(1) 
					.Then(delegate
					{
						// ThrottleFrame(1) above collapses a burst of executions into one plugin
						// call once a frame passes without another.
						return FacebookPlugin.MarkAllAsRead(conversationId);
					})
					.Subscribe();

				//-------------------------------------------
				// Wrap up
				//-------------------------------------------

				return new FacebookConversation(
					chatPartner,
					props.Messages,
					props.MyLastMessage,
					props.TheirLastMessage,
					props.ConversationStatus,
					loadOlderMessagesCommand,
					props.MarkAllAsReadCommand,
					sendTextMessageCommand,
					tryLoadNewMessages: tryLoadNewMessages
				);

				// Fetches the newest count messages and adds each through AddNewMessageCommand
				// unless its ConversationIndex already exists, so overlapping fetches add no
				// duplicates. Each call opens its own subscription.
				void LoadMessages(int count)
				{
					FacebookPlugin.GetMessages(conversationId, count)
						.SelectMany(res => res.Message)
						.Select(FacebookMessageBuilder.Build)
						.Where(m => props.Messages.All(mm => mm.ConversationIndex != m.ConversationIndex))
						.Subscribe(m => props.AddNewMessageCommand.Execute(m));
				}
			}
			public FacebookConversation Build(Conversation c)
			{
				// Participants the repository returns null for are dropped, and Single throws
				// unless exactly one remains.
				IUserInfo otherUser = c.UserIds.Select(FacebookUserRepository.GetUserInfo).WhereNotNull().Single();
				return Build(c.ConversationId, otherUser, c.MessageCount);
			}
		}
	}
}
