/*
 * One conversation as the messenger code consumes it: the chat partner, a reactive message deque
 * with derived last messages and status, and commands. The commands for loading older messages,
 * marking as read, and sending images or special payloads may be null.
 */
using Connect.GUISupport;
using Connect.MessengerNetwork.Types;
using Connect.Utilities.Collections;
using JetBrains.Annotations;
using UniRx;

namespace Connect.MessengerNetwork.Interfaces
{
    public interface IConversation
    {
        IUserInfo ChatPartner { get; }
        IReadOnlyReactiveDeque<IMessage> Messages { get; }
        IReadOnlyReactiveProperty<IMessage> MyLastMessage { get; }
        IReadOnlyReactiveProperty<IMessage> TheirLastMessage { get; }
        IReadOnlyReactiveProperty<ConversationStatus> ConversationStatus { get; }

        [CanBeNull] ReactiveCommand LoadOlderMessagesCommand { get; }
        [CanBeNull] ReactiveCommand MarkAsReadCommand { get; }
        ReactiveCommand<string> SendTextMessageCommand { get; }
        [CanBeNull] ReactiveCommand<URL> SendImageCommand { get; }
        [CanBeNull] ReactiveCommand<Google.Protobuf.IMessage> SendSpecialPayloadCommand { get; }
    }
}
