/*
 * Represents one Facebook message and builds it either from a protobuf Message returned by the
 * plugin or from text being sent. Its ConversationIndex is the Unix timestamp, which
 * FacebookConversation uses to skip duplicates. Read state lives only in TimeSeenByReceiver, which
 * MarkAsRead sets once; TimeReachedReceiver starts empty and is never set here.
 */
using System;
using System.Linq;
using Connect.MessengerNetwork.Facebook.Internal;
using Connect.MessengerNetwork.Interfaces;
using Connect.MessengerNetwork.Types;
using IMessage = Connect.MessengerNetwork.Interfaces.IMessage;
using Connect.MessengerNetwork.Types.MessageContents;
using Connect.Utilities;
using Connect.MultiMessenger.Protobuf;
using UniRx;
using Zenject;

namespace Connect.MessengerNetwork.Facebook.Models
{
	internal class FacebookMessage : IMessage
	{
		public long ConversationIndex { get; }
		public IUserInfo Sender { get; }
		public IMessageContent Content { get; }
		public IReadOnlyReactiveProperty<DateTime?> TimeSent { get; }
		public IReadOnlyReactiveProperty<DateTime?> TimeReachedServer { get; }
		public IReadOnlyReactiveProperty<DateTime?> TimeReachedReceiver { get; }

		public IReadOnlyReactiveProperty<DateTime?> TimeSeenByReceiver => _timeSeenByReceiver;
		private ReactiveProperty<DateTime?> _timeSeenByReceiver = new ReactiveProperty<DateTime?>();

		public FacebookMessage(long conversationIndex, IUserInfo sender, IMessageContent content, 
			IReadOnlyReactiveProperty<DateTime?> timeSent, IReadOnlyReactiveProperty<DateTime?> timeReachedServer)
		{
			ConversationIndex = conversationIndex;
			Sender = sender;
			Content = content;
			TimeSent = timeSent;
			TimeReachedServer = timeReachedServer;
			TimeReachedReceiver = new ReactiveProperty<DateTime?>();
		}

		/// <summary>
		/// Idempotent: the first call stamps the current UTC time, and later calls do nothing.
		/// Messages whose sender is the repository's LocalUser reference are never stamped.
		/// </summary>
		public void MarkAsRead()
		{
			if (_timeSeenByReceiver.Value != null) return;
			if (Sender == FacebookUserRepository.LocalUser) return;

			_timeSeenByReceiver.Value = DateTime.UtcNow;
		}

		internal class Builder
		{
			[Inject] private FacebookPlugin FacebookPlugin;
			[Inject] private FacebookUserRepository FacebookUserRepository;

			public IMessage Build(MultiMessenger.Protobuf.Message m)
			{
				// The same property instance is passed below as both the sent time and the
				// reached-server time.
				var timeSent = new ReactiveProperty<DateTime?>(DateTimeUtils.FromUnixTimestamp(m.UnixTimestamp));

				// An unknown sender ID falls back to the local user, so such messages count as the
				// user's own and are never marked read.
				IUserInfo sender = FacebookUserRepository.GetUserInfo(m.SenderId)
				                   ?? FacebookUserRepository.LocalUser;

				IMessageContent content = null;
				// An image attachment takes precedence: only its first source is used and any body
				// text is dropped. An empty body without an image becomes a placeholder text.
				if (m.ImageAttachmentSrc.Any())
				{
					var url = m.ImageAttachmentSrc.First();
					content = new MessageContentExternalImage(url);
				}
				else
				{
					if ( ! string.IsNullOrEmpty(m.Body))
						content = new MessageContentText(m.Body);
					else
						content = new MessageContentText("[Unreadable]");
				}

				var msg = new FacebookMessage(m.UnixTimestamp, sender, content, timeSent, timeSent);

				// Messages reported as read are stamped with the current time, not the actual read
				// time.
				if ( ! m.IsUnread)
					msg.MarkAsRead();

				return msg;
			}
			/// <summary>
			/// ToReactiveProperty subscribes immediately, so the send starts here. The server time
			/// stays null until the plugin emits, then becomes the UTC time of that emission.
			/// </summary>
			public IMessage BuildAndSend(string conversationId, string text)
			{
				long unixTimestamp = DateTimeUtils.ToUnixTimestamp(DateTime.UtcNow);
				ReactiveProperty<DateTime?> timeReachedServer = FacebookPlugin
					.SendMessage(conversationId, text)
					.Select(_ => (DateTime?) DateTime.UtcNow)
					.ToReactiveProperty();

				return new FacebookMessage(
					unixTimestamp,
					FacebookUserRepository.LocalUser,
					new MessageContentText(text),
					new ReactiveProperty<DateTime?>(DateTime.UtcNow),
					timeReachedServer
				);
			}
		}
	}
}
