/*
 * A view model for one conversation's notification entry, built by its Builder from a conversation
 * info. Most properties pass through unchanged; only the last message text is turned into a
 * reactive property. Opening the conversation first fires the quest trigger for a notification
 * click and then makes the conversation active.
 */
using System;
using Connect.GUISupport;
using Connect.MessengerNetwork.Models;
using Connect.TutorBot;
using Connect.Utilities;
using UniRx;
using UnityEngine;

namespace Connect.MessengerNotifications.ViewModels
{
	/// <summary>
	/// One conversation with new messages: who wrote, on which network, how many, the last message; a click opens the conversation.
	/// </summary>
	public class MessengerNotification : ViewModel
	{
		public IReadOnlyReactiveProperty<string> ChatPartnerName { get; private set; }
		public ScaledTextureLoader ChatPartnerPhoto { get; private set; }
		public IObservable<Sprite> NetworkIcon { get; private set; }
		public IReadOnlyReactiveProperty<int> Count { get; private set; }
		public IReadOnlyReactiveProperty<Sprite> CountBackground { get; private set; }
		public IReadOnlyReactiveProperty<string> LastMessageText { get; private set; }
		public IReadOnlyReactiveProperty<DateTime?> LastMessageDate { get; private set; }
		public ReactiveCommand OpenConversationCommand { get; private set; }

		internal class Builder
		{
			public MessengerNotification Build(ConversationInfo conversationInfo)
			{
				// The setters are private, so instances get their values only through this object
				// initializer in the nested Builder.
				return new MessengerNotification
				{
					ChatPartnerName = conversationInfo.ChatPartnerName,
					ChatPartnerPhoto = conversationInfo.ChatPartnerPhoto,
					NetworkIcon = conversationInfo.NetworkIcon,
					Count = conversationInfo.NotificationCount,
					CountBackground = conversationInfo.NotificationCountBackground,
					LastMessageText = conversationInfo.TheirLastMessageText.ToReactiveProperty(),
					LastMessageDate = conversationInfo.TheirLastMessageDate,
					OpenConversationCommand = Command.Create(() =>
					{
						QuestTrigger.MessengerNotificationClicked.Execute();
						conversationInfo.MakeActiveCommand.Execute();
					}),
				};
			}
		}
	}
}
