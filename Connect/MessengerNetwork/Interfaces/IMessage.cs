/*
 * A single message: its conversation index, sender and content, a way to mark it read, and four
 * delivery timestamps whose properties may be null or hold no time.
 */
using System;
using JetBrains.Annotations;
using UniRx;

namespace Connect.MessengerNetwork.Interfaces
{
    public interface IMessage
    {
        long ConversationIndex { get; }
        IUserInfo Sender { get; }
        IMessageContent Content { get; }
        [CanBeNull] IReadOnlyReactiveProperty<DateTime?> TimeSent { get; }
        [CanBeNull] IReadOnlyReactiveProperty<DateTime?> TimeReachedServer { get; }
        [CanBeNull] IReadOnlyReactiveProperty<DateTime?> TimeReachedReceiver { get; }
        [CanBeNull] IReadOnlyReactiveProperty<DateTime?> TimeSeenByReceiver { get; }

        void MarkAsRead();
    }
}
