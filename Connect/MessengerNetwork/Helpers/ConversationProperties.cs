/*
 * Keeps a conversation's messages in a reactive deque and derives from them the last message of
 * each side and a conversation status. Messages arrive through two commands: one appends new
 * messages, the other prepends older ones. Each addition recomputes both last messages. It updates
 * the status directly, or through the message's seen time when the message has one. The read
 * command marks every message not sent by the local user as read.
 */
using System;
using System.Linq;
using Connect.Common;
using Connect.MessengerNetwork.Interfaces;
using Connect.MessengerNetwork.Types;
using Connect.MessengerNetwork.Types.MessageContents;
using Connect.Utilities.Collections;
using UniRx;

namespace Connect.MessengerNetwork.Helpers
{
    /// <summary>
    /// The message list and the derived state (last messages, status) of a conversation whose network
    /// only delivers messages: new ones at the back, older ones (loaded later) at the front.
    /// </summary>
    public class ConversationProperties
    {
        public IReadOnlyReactiveDeque<IMessage> Messages => _messages;
        public IReadOnlyReactiveProperty<IMessage> MyLastMessage => _myLastMessage;
        public IReadOnlyReactiveProperty<IMessage> TheirLastMessage => _theirLastMessage;
        public IReadOnlyReactiveProperty<ConversationStatus> ConversationStatus => _conversationStatus;

        public ReactiveCommand<IMessage> AddNewMessageCommand { get; } = new ReactiveCommand<IMessage>();
        public ReactiveCommand<IMessage> AddOldMessageCommand { get; } = new ReactiveCommand<IMessage>();
        public ReactiveCommand MarkAllAsReadCommand { get; } = new ReactiveCommand();

        private readonly IUserInfo _localUser;
        private readonly ReactiveDeque<IMessage> _messages = new ReactiveDeque<IMessage>();
        private readonly ReactiveProperty<IMessage> _myLastMessage = new ReactiveProperty<IMessage>();
        private readonly ReactiveProperty<IMessage> _theirLastMessage = new ReactiveProperty<IMessage>();
        private readonly ReactiveProperty<ConversationStatus> _conversationStatus;

        private ConversationProperties(IUserInfo localUser)
        {
            _localUser = localUser;
            // This runs on the still empty deque, so the starting status is Responded with no
            // unread messages.
            _conversationStatus = new ReactiveProperty<ConversationStatus>(GetConversationStatus());

            AddNewMessageCommand.Subscribe(message => Add(message, _messages.AddToBack));
            AddOldMessageCommand.Subscribe(message => Add(message, _messages.AddToFront));
            MarkAllAsReadCommand.Subscribe(_ =>
            {
                foreach (var message in _messages.Where(m => !IsMine(m)).ToList())
                    message.MarkAsRead();
            });
        }

        public static ConversationProperties Create(IUserInfo localUser)
        {
            return new ConversationProperties(localUser);
        }

        private void Add(IMessage message, Action<IMessage> addToDeque)
        {
            addToDeque(message);
            // Both last messages are searched over the whole deque. A message added at the front
            // can leave them unchanged, while one added at the back can replace either.
            _myLastMessage.Value = _messages.LastOrDefault(IsMine);
            _theirLastMessage.Value = _messages.LastOrDefault(m => !IsMine(m));

            if (message.TimeSeenByReceiver != null)
                message.TimeSeenByReceiver.Subscribe(_ => UpdateConversationStatus());
            else
                UpdateConversationStatus();
        }

        /// <summary>
        /// This compares senders by reference, so the local user must be the same IUserInfo object
        /// that the network gives its messages.
        /// </summary>
        private bool IsMine(IMessage message) => message.Sender == _localUser;

        private void UpdateConversationStatus()
        {
            _conversationStatus.Value = GetConversationStatus();
        }

        private ConversationStatus GetConversationStatus()
        {
            // Walks back from the newest message until the local user's latest one. For mine,
            // theirs, theirs (oldest first) it counts two messages since my last response.
            var theirMessagesSinceMyLastResponse = _messages.Reverse().TakeWhile(m => !IsMine(m)).ToList();

            var status = new ConversationStatus
            {
                NumMessagesUnread = _messages.Count(m => !IsMine(m) && m.IsUnread()),
                NumMessageSinceMyLastResponse = theirMessagesSinceMyLastResponse.Count,
                ReceivedQuestionSinceMyLastResponse = theirMessagesSinceMyLastResponse
                    .Any(m => (m.Content as MessageContentText)?.Text?.Contains("?") ?? false)
            };

            // Unread messages take precedence. After that, a conversation whose newest message is
            // mine counts as responded. Otherwise an open question marks it not answered, and
            // anything else is not responded.
            if (status.NumMessagesUnread > 0)
                status.StatusType = ConversationStatusType.NotRead;
            else if (status.NumMessageSinceMyLastResponse == 0)
                status.StatusType = ConversationStatusType.Responded;
            else if (status.ReceivedQuestionSinceMyLastResponse)
                status.StatusType = ConversationStatusType.NotAnswered;
            else
                status.StatusType = ConversationStatusType.NotResponded;

            return status;
        }
    }
}
