/*
 * Turns a stored conversation entity into a reactive conversation model, with one cached model per
 * conversation ID. Each model has a message subject fed by newly added chat messages, the stored
 * last message and pages of older messages. A deque subscribed to that subject keeps those
 * messages ordered by conversation index. A reactive copy of the entity, replaced on each matching
 * update event, drives the last-message and status properties. The send and mark-as-read commands
 * forward straight to the chat system with the conversation or partner ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.GUISupport;
using Connect.Files;
using Connect.MessengerNetwork.Connect.Internal;
using Connect.MessengerNetwork.Interfaces;
using Connect.MessengerNetwork.Types;
using Connect.Persistence.Entities;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.User.Service;
using Connect.Utilities;
using Connect.Utilities.Assertions;
using Connect.Utilities.Collections;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;
using UnityEngine;
using Zenject;
using ByteString = Google.Protobuf.ByteString;

namespace Connect.MessengerNetwork.Connect.Models
{
	public class ConnectConversation : IConversation
	{
		public IUserInfo ChatPartner { get; private set; }

		public IReadOnlyReactiveDeque<IMessage> Messages { get; private set; }
		public IReadOnlyReactiveProperty<IMessage> MyLastMessage { get; private set; }
		public IReadOnlyReactiveProperty<IMessage> TheirLastMessage { get; private set; }
		public IReadOnlyReactiveProperty<ConversationStatus> ConversationStatus { get; private set; }

		public ReactiveCommand LoadOlderMessagesCommand { get; private set; }
		public ReactiveCommand MarkAsReadCommand { get; private set; }
		public ReactiveCommand<string> SendTextMessageCommand { get; private set; }
		public ReactiveCommand<URL> SendImageCommand { get; private set; }
		public ReactiveCommand<Google.Protobuf.IMessage> SendSpecialPayloadCommand { get; private set; }

		internal Guid ChatPartnerUserID { get; private set; }


		internal class Builder
		{
			[Inject] private IFileService FileService = null;
			[Inject] private ChatSystem ChatSystem = null;
			[Inject] private ConnectMessage.Builder ConnectMessageBuilder = null;
			[Inject] private ConnectUserInfo.Builder UserInfoBuilder = null;


			public ConnectConversation Build(Conversation entity)
			{
				// A second call with the same conversation ID returns the first model, even if the
				// entity passed now is newer. Later state reaches it only through update events.
				return _cache.GetOrAdd(entity.ConversationID, _ => BuildInternal(entity));
			}

			private ConnectConversation BuildInternal(Conversation entity)
			{
				var conversationID = entity.ConversationID;
				var chatPartnerID = entity.ChatPartnerID;

				var updatingEntity = GetUpdatingEntity(entity);
				var messages = new Subject<IMessage>();
				// The deque subscribes to the subject before ReceiveMessages starts feeding it,
				// because a Subject does not replay and messages emitted earlier would never reach
				// the deque.
				var dequeMessages = GetMessages(messages);
				ReceiveMessages(entity, messages);

				return new ConnectConversation()
				                               {
					                               ChatPartner = UserInfoBuilder.Build(entity.ChatPartnerID),

					                               Messages = dequeMessages,
					                               MyLastMessage = GetMyLastMessage(updatingEntity),
					                               TheirLastMessage = GetTheirLastMessage(updatingEntity),
					                               ConversationStatus = GetConversationStatus(updatingEntity),

					                               LoadOlderMessagesCommand = GetLoadOlderMessagesCommand(conversationID, dequeMessages, messages),
					                               MarkAsReadCommand = GetMarkAsReadCommand(conversationID),
					                               SendTextMessageCommand = GetSendTextMessageCommand(chatPartnerID),
					                               SendImageCommand = GetSendImageCommand(chatPartnerID),
					                               SendSpecialPayloadCommand = GetSendSpecialMessageCommand(chatPartnerID),

					                               ChatPartnerUserID = chatPartnerID,
				                               };
			}

			private void ReceiveMessages(Conversation entity, ISubject<IMessage> messageSource)
			{
				ChatSystem.OnMessageAdded
				          .Where(message => message.ConversationID == entity.ConversationID)
				          .Select(ConnectMessageBuilder.Build)
				          .Subscribe(messageSource.OnNext);

				// The stored last message seeds the deque, so an opened conversation shows its
				// newest message before any older page is loaded.
				if (entity.LastMessageID.HasValue)
				{
					ChatSystem.GetMessage(entity.LastMessageID.Value)
					          .Select(ConnectMessageBuilder.Build)
					          .Subscribe(messageSource.OnNext);
				}
			}

			private IReadOnlyReactiveProperty<Conversation> GetUpdatingEntity(Conversation currentEntity)
			{
				// Starts with the given entity and takes each update event for the same
				// conversation ID; updates for other conversations are filtered out.
				return ChatSystem.OnConversationUpdated
				                 .Where(x => x.ConversationID == currentEntity.ConversationID)
				                 .ToReactiveProperty(currentEntity);
			}

			private IReadOnlyReactiveDeque<IMessage> GetMessages(IObservable<IMessage> messageSource)
			{
				var deque = new ReactiveDeque<IMessage>();
				messageSource.Subscribe(message =>
				                        {
					                        // Only messages outside the current index range are
					                        // added: older than the front go to the front, newer
					                        // than the back go to the back. Anything else is
					                        // dropped, such as a repeated delivery of the seeded
					                        // message. Example: holding indexes 5 to 9, index 3
					                        // goes to the front, 10 goes to the back, and 7 or 9
					                        // is ignored.
					                        if (deque.Count == 0) deque.AddToBack(message);
					                        else if (message.ConversationIndex < deque.First().ConversationIndex) deque.AddToFront(message);
					                        else if (message.ConversationIndex > deque.Last().ConversationIndex) deque.AddToBack(message);
				                        });
				return deque;
			}

			private IReadOnlyReactiveProperty<IMessage> GetMyLastMessage(IReadOnlyReactiveProperty<Conversation> updatingEntity)
			{
				// From each entity version, takes my last message ID, loads that message from the
				// chat system and converts it. The property holds the default value until the
				// first message arrives.
				return updatingEntity.Select(entity => entity.LastMessageIDByMe)
				                     .SelectValue()
				                     .Then(ChatSystem.GetMessage)
				                     .Select(ConnectMessageBuilder.Build)
				                     .ToReactiveProperty();
			}

			private IReadOnlyReactiveProperty<IMessage> GetTheirLastMessage(IReadOnlyReactiveProperty<Conversation> updatingEntity)
			{
				// Same chain as for my last message, but keyed by the chat partner's last message
				// ID.
				return updatingEntity.Select(entity => entity.LastMessageIDByChatPartner)
				                     .SelectValue()
				                     .Then(ChatSystem.GetMessage)
				                     .Select(ConnectMessageBuilder.Build)
				                     .ToReactiveProperty();
			}

			private IReadOnlyReactiveProperty<ConversationStatus> GetConversationStatus(IReadOnlyReactiveProperty<Conversation> updatingEntity)
			{
				// Each entity version yields a new status value with its type, unread count and
				// count of messages since my last response.
				return updatingEntity.Select(x => new ConversationStatus
				                                  {
					                                  StatusType = x.StatusType,
					                                  NumMessagesUnread = x.NumMessagesUnread,
					                                  NumMessageSinceMyLastResponse = x.NumMessagesSinceMyLastResponse
				                                  })
				                     .ToReactiveProperty();
			}

			private ReactiveCommand GetLoadOlderMessagesCommand(Guid conversationID, IReadOnlyReactiveDeque<IMessage> messages, ISubject<IMessage> messageSource)
			{
				// Loading is allowed while the deque is empty or its front index is above 0; index
				// 0 at the front means no older page exists. For the initial value, an empty deque
				// gives null from FirstOrDefault, and null != 0 is true, so loading starts
				// enabled.
				var canExecute = messages.ObserveFront()
				                         .Select(m => m == null || m.ConversationIndex > 0)
				                         .ToReactiveProperty(messages.FirstOrDefault()?.ConversationIndex != 0);
				return Command.Create(
					canExecute,
					() =>
					{
						// With messages present, requests a batch of 20 before the front index;
						// with none, the index stays null. Loaded messages go through the same
						// subject, so the deque's ordering rule places them at the front.
						long? beforeConversationIndex = null;
						if (messages.Count > 0) beforeConversationIndex = messages.First().ConversationIndex;
						ChatSystem.LoadMessages(conversationID, 20, beforeConversationIndex)
						          .Subscribe(qr => qr.Select(ConnectMessageBuilder.Build).ForEach(messageSource.OnNext));
					}
				);
			}

			private ReactiveCommand GetMarkAsReadCommand(Guid conversationID)
			{
				return Command.Create(() => ChatSystem.MarkAsRead(conversationID));
			}

			private ReactiveCommand<string> GetSendTextMessageCommand(Guid theirUserID)
			{
				return Command.Create<string>(text => ChatSystem.AddAndSend(theirUserID,
				                                                            new ChatMessagePayloadText{Text = text}));
			}

			private ReactiveCommand<URL> GetSendImageCommand(Guid theirUserID)
			{
				return Command.Create<URL>(url =>
				                           {
					                           // Rescales the chosen image with 1024 as target,
					                           // then downloads the rescaled file to read its size
					                           // and build a PNG thumbnail rescaled with 96. It
					                           // then queues the rescaled file for upload and sends
					                           // the file ID, dimensions and thumbnail to the
					                           // partner.
					                           TextureUtils.GetRescaledImageURL(url, 1024)
					                              .SelectMany(rescaledUrl => ObservableWWW.GetWWW(rescaledUrl.Url).Select(www =>
					                                      {
						                                      var image = www.texture;
						                                      var messageContent = new ChatMessagePayloadImage
						                                                           {
							                                                           FileId = FileService.AddFileToUpload(rescaledUrl).ToUUID(),
							                                                           Width = image.width,
							                                                           Height = image.height,
							                                                           ThumbnailBytes = ByteString.CopyFrom(image.RescaleWithAspectRatio(96)
							                                                                                                     .EncodeToPNG())
						                                                           };
						                                      // The texture is destroyed once its size and
						                                      // thumbnail are read, since Unity textures are not
						                                      // freed by the garbage collector.
						                                      UnityEngine.Object.Destroy(image);
						                                      return messageContent;
					                                      }))
					                              .Subscribe(messageContent => ChatSystem.AddAndSend(theirUserID, messageContent));
				                           }
				);
			}

			private ReactiveCommand<Google.Protobuf.IMessage> GetSendSpecialMessageCommand(Guid theirUserID)
			{
				return Command.Create<Google.Protobuf.IMessage>(payload => ChatSystem.AddAndSend(theirUserID, payload));
			}

			/// <summary>
			/// Keyed by conversation ID for the builder's lifetime, so each conversation maps to
			/// one model and one set of subscriptions.
			/// </summary>
			private readonly Dictionary<Guid, ConnectConversation> _cache = new Dictionary<Guid, ConnectConversation>();
		}
	}
}
