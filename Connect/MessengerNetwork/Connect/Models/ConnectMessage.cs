/*
 * Defines a message view model and the builder that turns a stored chat message entity into it.
 * IDs, sender, content and send time are copied once. The three delivery timestamps follow the
 * chat system's update stream for the same message ID. The builder looks up results by message ID
 * in a WeakReferenceCache and passes BuildInternal as the factory for the case where no entry is
 * present.
 */
using System;
using Connect.GUISupport;
using Connect.MessengerNetwork.Connect.Internal;
using Connect.MessengerNetwork.Interfaces;
using Connect.Persistence.Entities;
using Connect.Utilities.Collections;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.Shared.ProtoMessages;
using UniRx;
using Zenject;

namespace Connect.MessengerNetwork.Connect.Models {

    public class ConnectMessage : ViewModel, IMessage {

        public string MessageID { get; private set; }

        public string ConversationID { get; private set; }

        public long ConversationIndex { get; private set; }

        public IUserInfo Sender { get; private set; }

        public IReadOnlyReactiveProperty<DateTime?> TimeSent { get; private set; }

        public IReadOnlyReactiveProperty<DateTime?> TimeReachedServer { get; private set; }

        public IReadOnlyReactiveProperty<DateTime?> TimeReachedReceiver { get; private set; }

        public IReadOnlyReactiveProperty<DateTime?> TimeSeenByReceiver { get; private set; }

        public void MarkAsRead() {
        }

        public IMessageContent Content { get; private set; }
        
        internal class Builder {

            [Inject] private ChatSystem ChatSystem;
            [Inject] private MessageContentConverter MessageContentConverter;
            [Inject] private ConnectUserInfo.Builder UserInfoBuilder;

            private readonly WeakReferenceCache<Guid, IMessage> _cache = new WeakReferenceCache<Guid, IMessage>(); 
            
            public IMessage Build (ChatMessage entity) => _cache.Lookup(entity.MessageID, () => BuildInternal(entity));

            private IMessage BuildInternal (ChatMessage entity) {
                ConnectMessage message = new ConnectMessage();

                message.MessageID = entity.MessageID.ToString();
                message.ConversationID = entity.ConversationID.ToString();
                message.ConversationIndex = entity.ConversationIndex;
                message.Sender = UserInfoBuilder.Build(entity.SenderID);
                // Unlike the delivery timestamps, the send time is fixed from the entity and never
                // follows updates.
                message.TimeSent = new ReactiveProperty<DateTime?>(entity.TimeSent);

                // Merging in the entity itself makes the property start from the current stored
                // state, and later updates for the same message ID replace it.
                var messageObservable = ChatSystem.OnMessageUpdated
                    .Where(x => x.MessageID == entity.MessageID)
                    .Merge(Observable.Return(entity))
                    .ToForcedUpdateReactiveProperty(null);

                // The payload bytes are parsed as a protobuf Any, so a malformed payload makes the
                // whole build throw.
                message.Content = MessageContentConverter.Convert(Any.Parser.ParseFrom(entity.PayloadBytes));

                // Each timestamp passes values through until the first non-null one and then
                // stops. For example, the update sequence null, null, 10:00, 10:05 leaves the
                // property at 10:00, and later changes are ignored.
                message.TimeReachedServer = messageObservable
                    .Select(x => x.TimeReachedServer)
                    .TakeWhileInclusive(x => !x.HasValue)
                    .ToReactiveProperty();
                message.TimeReachedReceiver = messageObservable
                    .Select(x => x.TimeReachedReceiver)
                    .TakeWhileInclusive(x => !x.HasValue)
                    .ToReactiveProperty();
                message.TimeSeenByReceiver = messageObservable
                    .Select(x => x.TimeSeenByReceiver)
                    .TakeWhileInclusive(x => !x.HasValue)
                    .ToReactiveProperty();

                return message;
            }
        }

    }
}
