/*
 * A view model for a single message is built from a gateway's IMessage and cached weakly per
 * message object, so each network message maps to one instance while it lives. The sender becomes
 * a NetworkUser tagged with the gateway's network ID, and sender and local user are compared with
 * ==. Timestamp properties the network leaves null are replaced by empty properties, so readers
 * never get null. IsTransient is derived from whether the server-reach time is set.
 */
using System;
using Connect.Common;
using Connect.GUISupport;
using Connect.MessengerNetwork.Interfaces;
using Connect.Utilities;
using Connect.Utilities.Collections;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;

namespace Connect.MessengerNetwork.Models
{
    public class Message : ViewModel
    {
        public NetworkUser Sender { get; private set; }
        public bool IsSentByMe { get; private set; }
        public IReadOnlyReactiveProperty<bool> IsTransient { get; private set; }
        public IMessageContent Content { get; private set; }
        public IReadOnlyReactiveProperty<DateTime?> TimeSent { get; private set; }
        public IReadOnlyReactiveProperty<DateTime?> TimeReachedServer { get; private set; }
        public IReadOnlyReactiveProperty<DateTime?> TimeReachedReceiver { get; private set; }
        public IReadOnlyReactiveProperty<DateTime?> TimeSeenByReceiver { get; private set; }

        internal class Builder
        {
            readonly WeakReferenceCache<IMessage, Message> _cache = new WeakReferenceCache<IMessage, Message>();
            public Message Build(IMessage message, IMessengerNetworkGateway gateway)
            {
                return _cache.Lookup(message, () => new Message
                    {
                        Sender = new NetworkUser(gateway.NetworkID, message.Sender.NetworkUserID),
                        IsSentByMe = message.Sender == gateway.LocalUser,
                        Content = message.Content,
                        TimeSent = message.TimeSent ?? new ReactiveProperty<DateTime?>(),
                        TimeReachedServer = message.TimeReachedServer ?? new ReactiveProperty<DateTime?>(),
                        TimeReachedReceiver = message.TimeReachedReceiver ?? new ReactiveProperty<DateTime?>(),
                        TimeSeenByReceiver = message.TimeSeenByReceiver ?? new ReactiveProperty<DateTime?>(),
                        IsTransient = (message.TimeReachedServer?.Select(x => !x.HasValue) ?? Observable.Return(false)).ToReactiveProperty()
                    });
            }
        }
    }
}
