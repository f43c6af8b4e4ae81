/*
 * Keeps the local chat history in step with chat partners: outgoing payloads are wrapped as a
 * ChatMessage, stored locally, then encrypted and sent to the partner's actor of the same name,
 * while incoming messages and delivery events arriving through the actor context are decrypted,
 * written to the database and published. Most changes run as Database.Write with a command method
 * (IntegrateMessage, IntegrateEvent, MarkAsRead) that mutates entities and returns a small result
 * object. The subscription then raises the Subject events and tells peers about receipt or
 * reading. Messages carry a running per-conversation index used for ordering and paging, and after
 * login, local messages with no TimeReachedServer are sent again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using Zenject;
using JetBrains.Annotations;
using Connect.Persistence.Contexts;
using Connect.Persistence.Types;
using Connect.Utilities.ExtensionMethods.Maybe;
using Connect.Actors;
using Connect.User.Service;
using Connect.Common;
using Connect.Common.Interfaces;
using Connect.Crypto;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using UniRx;
using Connect.Constants;
using Connect.Persistence.Entities;
using Connect.Logging;
using Google.Protobuf;
using ChatMessage = Connect.Shared.ProtoMessages.Chat.ChatMessage;
using ChatMessageEntity = Connect.Persistence.Entities.ChatMessage;

namespace Connect.MessengerNetwork.Connect.Internal
{
    /// <summary>
    /// Acts both as an actor, receiving ChatMessage and ChatMessageEvent from peers, and as a
    /// service that the application calls directly.
    /// </summary>
    internal class ChatSystem : IAutoSpawnActor, IInitializePostLogin
    {
        [Inject] private IUserService UserService;
        [Inject] private ICryptoService CryptoService;
        [Inject] private MessageContentConverter MessageContentConverter;

        /// <summary>
        /// Sends the given protobuf payload as a ChatMessage to the given user
        /// </summary>
        public void AddAndSend(Guid receiverID, Google.Protobuf.IMessage payload)
        {
            // Sender is the local user, so when this message is integrated no ReachedReceiver
            // event goes back, and the conversation is marked Responded.
            var message = new ChatMessage()
            {
                Id = Guid.NewGuid().ToUUID(),
                Sender = UserService.LocalUserID.ToUUID(),
                Receiver = receiverID.ToUUID(),
                Payload = Any.Pack(payload),
                TimeSent = DateTime.UtcNow
            };

            // Stores the plaintext message locally before sending. SendRemote encrypts a copy, so
            // the stored entity keeps the readable payload.
            ProcessMessage(message);
            SendRemote(message);
        }

        /// <summary>
        /// Marks the given conversation as read, updating the statuses and notifying the chat partner
        /// </summary>
        public void MarkAsRead(Guid conversationID)
        {
            // The database command stamps the unread messages. Afterwards, each message's sender
            // is told the same TimeSeenByReceiver that was stored, so both sides agree on the
            // time.
            Database.Write(db => MarkAsRead(db, conversationID)).Subscribe(result =>
            {
                OnConversationUpdated.OnNext(result.UpdatedConversation);
                foreach (var message in result.UpdatedMessages)
                {
                    OnMessageUpdated.OnNext(message);

                    var sender = Remote(message.SenderID);
                    var updateMessage = new ChatMessageEvent
                    {
                        MessageId = message.MessageID.ToUUID(),
                        EventType = ChatMessageEventType.SeenByReceiver,
                        Time = message.TimeSeenByReceiver
                    };

                    sender.Tell(updateMessage);
                }
            });
        }

        /// <summary>
        /// Saves the conversation with Database.Save, not through IntegrateMessage. Nothing here
        /// checks whether a conversation with this partner already exists.
        /// </summary>
        public void CreateEmptyConversation(Guid userID)
        {
            var conv = new Conversation
            {
                ConversationID = Guid.NewGuid(),
                ChatPartnerID = userID
            };

            Database.Save(conv);
            OnConversationAdded.OnNext(conv);
        }

        //
        // Public API (for querying the ChatSystem)
        //
        
        public IObservable<Conversation> GetAllConversations()
        {
            return Database.Read(db => db.Conversations);
        }

        public IObservable<ChatMessageEntity> GetMessage(Guid messageID)
        {
            return Database.Read(db => db.ChatMessages.Find(messageID));
        }

        /// <summary>
        /// Pages backwards through a conversation, newest first. For example, with indexes 0 to 9,
        /// nMessages 3 and beforeConversationIndex 7, it returns the messages at 6, 5 and 4.
        /// Passing null starts from the newest message.
        /// </summary>
        public IObservable<ChatMessageEntity[]> LoadMessages(Guid conversationID, int nMessages, long? beforeConversationIndex)
        {
            return Database.Read(db =>
            {
                var messages = db.ChatMessages.Where(x => x.ConversationID == conversationID);
                if(beforeConversationIndex != null) 
                    messages = messages.Where(x => x.ConversationIndex < beforeConversationIndex.Value);
                // Ordering by ConversationIndex, not by time, keeps the page order the same as the
                // insertion order assigned in IntegrateMessage.
                return messages.OrderByDescending(x => x.ConversationIndex).Take(nMessages).ToArray();
            });
        }

        /// <summary>
        /// Remote and Self both build addresses from this name, so every peer must use the same
        /// string for messages to reach this actor.
        /// </summary>
        public string ActorName => "ChatSystem";

        public void SetupContext(IActorContext ctx)
        {
            ctx.Handle<ChatMessage>(ProcessMessage);
            ctx.Handle<ChatMessageEvent>(ProcessEvent);
        }

        /// <summary>
        /// Handles both locally created messages from AddAndSend and messages from peers.
        /// Decryption finishes before the database write so that the plaintext payload is what gets
        /// stored and scanned for questions.
        /// </summary>
        private void ProcessMessage(ChatMessage msg)
        {
            Decrypt(msg)
                .Then(unencrypted => Database.Write(db => IntegrateMessage(db, unencrypted)))
                .Subscribe(result =>
            {
                var sender = Remote(result.NewMessage.SenderID);
                var updateMessage = new ChatMessageEvent
                {
                    MessageId = result.NewMessage.MessageID.ToUUID(),
                    EventType = ChatMessageEventType.ReachedReceiver,
                    Time = result.NewMessage.TimeReachedReceiver
                };
                // A delivery receipt goes back only for messages written by someone else. Locally
                // sent messages skip it.
                if (result.NewMessage.SenderID != UserService.LocalUserID) sender.Tell(updateMessage);

                // The conversation is announced as added before the message is, so subscribers see
                // the conversation before any message that points to it.
                if(result.NewConversation != null) OnConversationAdded.OnNext(result.NewConversation);
                OnMessageAdded.OnNext(result.NewMessage);
                OnConversationUpdated.OnNext(result.UpdatedConversation);
            });
        }

        /// <summary>
        /// Applies a status change reported by a peer to one stored message. A null result means
        /// the message was unknown or the event type was not handled, and nothing is published.
        /// </summary>
        private void ProcessEvent(ChatMessageEvent ev)
        {
            
            Database.Write(db => IntegrateEvent(db, ev)).Subscribe(result =>
            {
                if(result == null) return;
                if(result.UpdatedMessage != null) OnMessageUpdated.OnNext(result.UpdatedMessage);
                if(result.UpdatedConversation != null) OnConversationUpdated.OnNext(result.UpdatedConversation);
            });
        }

        // -------------------------------------------
        // Actors system
        // -------------------------------------------

        private PID Self => PID.User(UserService.LocalUserID, ActorName);
        /// <summary>
        /// Addresses the ChatSystem actor of the given user. ProcessMessage and MarkAsRead use this
        /// to reply to senders.
        /// </summary>
        private PID Remote(Guid userID) => PID.User(userID, ActorName);

        /// <summary>
        /// Encryption may finish asynchronously. The send happens only once the encrypted copy is
        /// ready, and the receiver comes from the message itself.
        /// </summary>
        private void SendRemote(ChatMessage message)
        {
            Encrypt(message).Subscribe(encrypted =>
            {
                var receiverID = message.Receiver.ToGuid();
                // Self is passed along with the request as the local user's address for this
                // actor.
                Remote(receiverID).Request(encrypted, Self);
            });
        }

        /// <summary>
        /// Collects locally sent messages with no TimeReachedServer, groups them per conversation,
        /// and keys each group by that conversation's chat partner. OnLoadApp then sends each group
        /// again.
        /// </summary>
        public void Initialize()
        {
            Database.Read(db =>
            {
                return db.ChatMessages
                    .Where(m => m.SenderID == UserService.LocalUserID && m.TimeReachedServer == null)
                    .GroupBy(m => m.ConversationID)
                    .ToDictionary(g => db.Conversations.Find(g.Key).ChatPartnerID, g => g.ToList());
            }).Subscribe(
                dict => dict.ForEach(OnLoadApp)
            );
        }

        /// <summary>
        /// Rebuilds wire messages from stored entities. PayloadBytes holds the payload as it was
        /// after decryption, so SendRemote encrypts it again for this partner.
        /// </summary>
        private void OnLoadApp(Guid chatPartnerID, List<ChatMessageEntity> messages)
        {
            messages.Select(m => new ChatMessage
            {
                Id = m.MessageID.ToUUID(),
                Sender = m.SenderID.ToUUID(),
                Receiver = chatPartnerID.ToUUID(),
                Payload = Any.Parser.ParseFrom(m.PayloadBytes),
                TimeSent = m.TimeSent
            }).ForEach(SendRemote);
        }
        
        // -------------------------------------------
        // Commands
        // -------------------------------------------

        private class IntegrateMessageResult
        {
            /// <summary>
            /// Set only when IntegrateMessage had to create the conversation. Otherwise it stays
            /// null.
            /// </summary>
            [CanBeNull] public Conversation NewConversation;
            public Conversation UpdatedConversation;
            public ChatMessageEntity NewMessage;
        }

        /// <summary>
        /// Runs inside Database.Write. It finds or creates the conversation, adds the message
        /// entity, and updates the conversation's counters and status.
        /// </summary>
        private IntegrateMessageResult IntegrateMessage(ClientContext db, ChatMessage msg)
        {
            var result = new IntegrateMessageResult();
            
            var sender = msg.Sender.ToGuid();
            var receiver = msg.Receiver.ToGuid();
            // Whichever side is not the local user is the chat partner. This lets one conversation
            // hold messages in both directions.
            var chatPartnerID = sender == UserService.LocalUserID ? receiver : sender;

            /// This also creates the conversation if it does not exist yet
            var conv = db.Conversations.SingleOrDefault(x => x.ChatPartnerID == chatPartnerID);
            if (conv == null)
            {
                conv = new Conversation
                {
                    ConversationID = Guid.NewGuid(),
                    ChatPartnerID = chatPartnerID
                };
                result.NewConversation = conv;
                db.Add(conv);
            }

            // NumMessagesTotal is post-incremented. For example, with 5 messages stored, the new
            // message gets index 5 and the total becomes 6.
            var message = new ChatMessageEntity
            {
                MessageID = msg.Id.ToGuid(),
                SenderID = msg.Sender.ToGuid(),
                ConversationID = conv.ConversationID,
                ConversationIndex = conv.NumMessagesTotal++,
                PayloadBytes = msg.Payload.ToByteArray(),
                TimeSent = msg.TimeSent,
                TimeReachedServer = msg.TimeReachedServer
            };
            // Receipt time is stamped only for incoming messages. Local messages get their
            // delivery times later through IntegrateEvent.
            if (message.SenderID != UserService.LocalUserID) message.TimeReachedReceiver = DateTime.UtcNow;

            db.Add(message);
            result.NewMessage = message;

            // Update the conversation
            conv.LastMessageID = message.MessageID;
            // A local reply resets the unread and since-last-response counters and sets Responded.
            // An incoming message increments both counters and sets NotRead.
            if (message.SenderID == UserService.LocalUserID)
            {
                conv.LastMessageIDByMe = message.MessageID;
                conv.NumMessagesSinceMyLastResponse = 0;
                conv.NumMessagesUnread = 0;
                conv.StatusType = ConversationStatusType.Responded;
            }
            else
            {
                conv.LastMessageIDByChatPartner = message.MessageID;
                conv.NumMessagesUnread++;
                conv.NumMessagesSinceMyLastResponse++;
                conv.StatusType = ConversationStatusType.NotRead;

                // Any text message containing a question mark becomes the latest question.
                // MarkAsRead later compares its index with the local user's last message.
                var content = Any.Unpack(msg.Payload);
                if (content is ChatMessagePayloadText && ((ChatMessagePayloadText) content).Text.Contains("?"))
                    conv.LastMessageIDByChatPartnerWithQuestion = message.MessageID;
            }
            result.UpdatedConversation = conv;
            
            return result;
        }

        private class IntegrateEventResult
        {
            [CanBeNull] public Conversation UpdatedConversation;
            [CanBeNull] public ChatMessageEntity UpdatedMessage;
        }
        
        /// <summary>
        /// Finds the target message by ID. Unknown messages return null instead of throwing.
        /// </summary>
        private IntegrateEventResult IntegrateEvent(ClientContext db, ChatMessageEvent ev)
        {
            var result = new IntegrateEventResult();
            
            var messageID = ev.MessageId.ToGuid();
            var msg = db.ChatMessages.SingleOrDefault(x => x.MessageID == messageID);
            if (msg == null)
            {
                Log.Error($"Received ChatEvent for nonexisting message", ev);
                return null;
            }
            result.UpdatedMessage = msg;

            switch (ev.EventType)
            {
                // A Sent event is rejected with InvalidOperationException. Inside Database.Write
                // this is thrown from the command, not logged.
                case ChatMessageEventType.Sent:
                    throw new InvalidOperationException();
                case ChatMessageEventType.ReachedServer:
                    msg.TimeReachedServer = ev.Time;
                    break;
                case ChatMessageEventType.ReachedReceiver:
                    msg.TimeReachedReceiver = ev.Time;
                    break;
                case ChatMessageEventType.SeenByReceiver:
                    msg.TimeSeenByReceiver = ev.Time;
                    break;
                case ChatMessageEventType.Edited:
                    msg.TimeEdited = ev.Time;
                    break;
                case ChatMessageEventType.Deleted:
                    msg.TimeDeleted = ev.Time;
                    break;
                default:
                    Log.Error($"Unhandled ChatEvent", ev);
                    return null;
            }

            // The conversation's received and seen pointers move forward only when ComesAfter
            // reports that this message follows the one currently stored, or when none is stored.
            // Stale events for older messages therefore leave the pointer alone, and
            // UpdatedConversation stays null.
            if (ev.EventType == ChatMessageEventType.ReachedReceiver)
            {
                var conv = db.Conversations.Find(msg.ConversationID);
                var lastMessageReceivedByChatPartner = conv.LastMessageIDReceivedByChatPartner.HasValue
                    ? db.ChatMessages.Find(conv.LastMessageIDReceivedByChatPartner.Value)
                    : null;
                if (msg.ComesAfter(lastMessageReceivedByChatPartner))
                {
                    conv.LastMessageIDReceivedByChatPartner = msg.MessageID;
                    result.UpdatedConversation = conv;
                }
            }
            
            if (ev.EventType == ChatMessageEventType.SeenByReceiver)
            {
                var conv = db.Conversations.Find(msg.ConversationID);
                var lastMessageSeenByChatPartner = conv.LastMessageIDSeenByChatPartner.HasValue
                    ? db.ChatMessages.Find(conv.LastMessageIDSeenByChatPartner.Value)
                    : null;
                if (msg.ComesAfter(lastMessageSeenByChatPartner))
                {
                    conv.LastMessageIDSeenByChatPartner = msg.MessageID;
                    result.UpdatedConversation = conv;
                }
            }
            
            return result;
        }
        
        private class MarkAsReadResult
        {
            public List<ChatMessageEntity> UpdatedMessages;
            public Conversation UpdatedConversation;
        }
        
        /// <summary>
        /// Stamps the current UTC time on every incoming message in the conversation that has no
        /// TimeSeenByReceiver, clears the unread count, and recomputes the status.
        /// </summary>
        private MarkAsReadResult MarkAsRead(ClientContext db, Guid conversationID)
        {
            var result = new MarkAsReadResult();
            var conv = db.Conversations.Find(conversationID);
            var messages = db.ChatMessages.Where(x =>
                x.ConversationID == conversationID
                && x.SenderID != UserService.LocalUserID
                && x.TimeSeenByReceiver == null).ToList();

            messages.ForEach(x => x.TimeSeenByReceiver = DateTime.UtcNow);
            conv.NumMessagesUnread = 0;
            // If the local user has replied since the partner's last message, the conversation
            // counts as Responded even after reading.
            if (conv.NumMessagesSinceMyLastResponse == 0)
            {
                conv.StatusType = ConversationStatusType.Responded;
            }
            else
            {
                // -1 stands for "no such message", so any real index, which starts at 0, compares
                // greater.
                var myLastMsgInd = conv.LastMessageIDByMe.HasValue ? db.ChatMessages.Find(conv.LastMessageIDByMe.Value).ConversationIndex : -1;
                var questionLastMsgInd = conv.LastMessageIDByChatPartnerWithQuestion.HasValue ? db.ChatMessages.Find(conv.LastMessageIDByChatPartnerWithQuestion.Value).ConversationIndex : -1;

                // For example, if the local user's last message has index 4 and the latest
                // question has index 6, the question is unanswered and the status is NotAnswered.
                // With the question at 2, the status is NotResponded.
                if (questionLastMsgInd > myLastMsgInd)
                {
                    conv.StatusType = ConversationStatusType.NotAnswered;
                }
                else
                {
                    conv.StatusType = ConversationStatusType.NotResponded;
                }
            }

            result.UpdatedConversation = conv;
            result.UpdatedMessages = messages;
            
            return result;
        }
        
        // -------------------------------------------
        // Events
        // -------------------------------------------

        #region Events

        public Subject<Conversation> OnConversationAdded { get; } = new Subject<Conversation>();
        /// <summary>
        /// These subjects are raised only from within database-result subscriptions or
        /// CreateEmptyConversation, after the matching data has been written.
        /// </summary>
        public Subject<Conversation> OnConversationUpdated { get; } = new Subject<Conversation>();
        public Subject<ChatMessageEntity> OnMessageAdded { get; } = new Subject<ChatMessageEntity>();
        public Subject<ChatMessageEntity> OnMessageUpdated { get; } = new Subject<ChatMessageEntity>();

        #endregion

        /// <summary>
        /// Serializes the payload, encrypts it for the receiver, and packs the result into a copy
        /// of the message. The copy is needed because ProcessMessage also holds the original.
        /// </summary>
        private IObservable<ChatMessage> Encrypt(ChatMessage outgoingMessage)
        {
            var chatPartnerID = outgoingMessage.Receiver.ToGuid();
            // Messages to bots are sent without encryption, as the same message instance.
            if (UserService.IsBot(chatPartnerID)) return outgoingMessage.YieldObservable();
            
            return CryptoService.EncryptMessageForUser(Any.Serialize(outgoingMessage.Payload), chatPartnerID)
                .Select(encryptedPayload =>
                {
                    var encryptedMessage = new ChatMessage(outgoingMessage);
                    encryptedMessage.Payload = Any.Pack(encryptedPayload);
                    return encryptedMessage;
                });
        }

        /// <summary>
        /// Payloads that are not ChatMessagePayloadEncrypted pass through unchanged. This covers
        /// messages from bots and messages created locally.
        /// </summary>
        private IObservable<ChatMessage> Decrypt(ChatMessage incomingMessage)
        {
            var payload = Any.Unpack(incomingMessage.Payload);
            var encryptedPayload = payload as ChatMessagePayloadEncrypted;
            if (encryptedPayload == null) return incomingMessage.YieldObservable();
            
            var sender = incomingMessage.Sender.ToGuid();
            return CryptoService.DecryptMessageFromUser(encryptedPayload, sender)
                .Select(unencryptedBytes =>
                {
                    var decryptedMessage = new ChatMessage(incomingMessage);
                    // The decrypted bytes are deserialized back into the payload on a copy, so the
                    // incoming message object is left as received.
                    decryptedMessage.Payload = Any.Deserialize(unencryptedBytes) as Any;
                    return decryptedMessage;
                });
        }
    }
}
