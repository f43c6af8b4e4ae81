/*
 * Runs the tutorial bot as a local actor that posts quest messages into the user's chat under a
 * fixed bot user id. After login, Initialize picks the mobile or desktop quest list and sends each
 * announced quest's content. It waits on the current quest's condition to send success content and
 * advance, and for the first quest it opens the bot's conversation and focuses the chat bar. All
 * payloads pass through a queue that releases one message every two seconds.
 */
using System;
using System.Collections.Generic;
using Connect.Actors;
using Connect.Actors.Internal;
using Connect.Common;
using Connect.Common.Interfaces;
using Connect.MessengerNetwork;
using Connect.MessengerNetwork.Models;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Connect.UnityBridge.Provider;
using Connect.User.Service;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.TutorBot.Internal;
using Zenject;
using Object = System.Object;
using UniRx;
using Connect.DependencyInjection;
using UnityEngine;
using Timer = Connect.Utilities.Timer;

namespace Connect.TutorBot
{
    internal class TutorBotActor : IAutoSpawnActor, IInitializePostLogin
    {
        private readonly Queue<ChatMessage> _messageQueue = new Queue<ChatMessage>();
        private static Guid UserID = new Guid("d6055417-0267-487f-a864-da3d6ead5d25");

        [Inject] private IUserService UserService;
        [Inject] private IMessengerNetworkService MessengerNetworkService;
        [Inject] private IFocusObjectProvider FocusObjectProvider;

        [Inject]
        private void Init()
        {
            // Messages addressed to the bot's user address are rerouted to this local actor; every
            // other PID passes through unchanged.
            Router.RegisterRedirect(pid => pid.Address == $"user:{UserID}" ? PID.Local(ActorName) : pid);
        }

        public void Initialize()
        {
            IQuestList questList;
            if (Application.isMobilePlatform)
            {
                questList = Injector.Resolve<Internal.QuestList>();
            }
            else
            {
                questList = Injector.Resolve<Internal.PCQuestList>();
            }

            questList
                .NewQuest
                .Subscribe(quest =>
                {
                    quest.QuestContent.ForEach(SendMessage);
                });

            questList
                .CurrentQuest
                .WhereNotNull()
                .Subscribe(quest =>
                {
                    // Success content is queued before CompleteCurrentQuest, which can announce
                    // the next quest, so success messages reach the chat ahead of the next intro.
                    // A new subscription is made for each current quest; in the shown quests
                    // Take(1) ends it after one firing.
                    quest
                        .OnConditionMet
                        .Subscribe(_ =>
                           {
                               quest.SuccessContent.ForEach(SendMessage);
                               questList.CompleteCurrentQuest();
                           });
                });

            questList
                .CurrentQuest
                .WhereNotNull()    
                .Where(quest => questList.FirstQuest == quest)
                .Subscribe(quest =>
                {
 
                        // Selects the bot's conversation by comparing id strings and takes only
                        // the first match.
                        MessengerNetworkService.Conversations
                            .Where(conversation => conversation.ChatPartner.ConnectUserID.ToString().Equals(UserID.ToString()))
                            .Take(1)
                            .Subscribe(conversation => 
                            {
                                MessengerNetworkService.ActiveConversation.Value = conversation;
                            });
            
                        FocusObjectProvider.RequestFocus(FocusObject.ChatBar);
            
                });

        }

        private void SendMessage(Any payload)
        {
            // Only the call that finds the queue empty starts draining; later calls just enqueue,
            // so a single timer chain runs at a time.
            var queueWasEmpty = _messageQueue.Count == 0;
            _messageQueue.Enqueue(new ChatMessage
            {
                Id = Guid.NewGuid().ToUUID(),
                Sender = UserID.ToUUID(),
                Receiver = UserService.LocalUserID.ToUUID(),
                Payload = payload,
                TimeSent = DateTime.UtcNow,
                TimeReachedServer = DateTime.UtcNow
            });
            if (queueWasEmpty)
            {
                DequeueNext();
            }
        }

        private void DequeueNext()
        {
            // Each message waits 2 seconds before it is sent, so three payloads queued together go
            // out at about 2, 4 and 6 seconds.
            Timer.Seconds(2, () =>
            {
                var message = _messageQueue.Dequeue();
                PID.Local("ChatSystem").Tell(message);
                if (_messageQueue.Count > 0)
                {
                    DequeueNext();
                }
            });
        }

        public string ActorName => "TutorBot";

        public void SetupContext(IActorContext ctx)
        {
            // Chat messages sent to the bot are accepted and dropped.
            ctx.Handle<ChatMessage>(_ =>
            {
            });
            ctx.AllowUnhandledMessages = true;
        }
    }
}
