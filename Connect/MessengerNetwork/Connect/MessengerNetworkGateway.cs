/*
 * Exposes the chat system as the messenger network with network ID "CONNECT". Nothing flows until
 * OnLogin runs. OnLogin sets the local user and feeds existing and newly added conversations
 * through the builder into a replaying stream, indexing each one by chat partner. It also forwards
 * messages that others send, and replays stored contacts whose network ID matches this network.
 * GetOrCreateConversationWithUser depends on the index that this pipeline fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.Common.Interfaces;
using Connect.MessengerNetwork.Connect.Internal;
using Connect.MessengerNetwork.Connect.Models;
using Connect.MessengerNetwork.Interfaces;
using Connect.MessengerNetwork.Types;
using Connect.Persistence.Entities;
using Connect.Persistence.Types;
using Connect.User.Service;
using JetBrains.Annotations;
using UniRx;
using Zenject;

namespace Connect.MessengerNetwork.Connect {

    internal class MessengerNetworkGateway : IMessengerNetworkGateway, IAccountLoginListener {

#region Fields

        /// Replay all conversations to new subscribers.
        private readonly ReplaySubject<IConversation> _conversations = new ReplaySubject<IConversation>();

        /// Replay all contacts to new subscribers.
        private readonly ReplaySubject<IUserInfo> _contacts = new ReplaySubject<IUserInfo>();

        /// Pass through new messages.
        private readonly Subject<IMessage> _onMessageReceived = new Subject<IMessage>();

        /// <summary>
        /// Keyed by chat partner user ID and filled only by the OnLogin pipeline; a later
        /// conversation with the same partner overwrites the earlier entry.
        /// </summary>
        private readonly Dictionary<Guid, ConnectConversation> _conversationByUser = new Dictionary<Guid, ConnectConversation>();

#endregion

#region Dependencies

        [Inject] private IUserService UserService;

        [Inject] private ChatSystem ChatSystem;
        [Inject] private ConnectConversation.Builder ConversationBuilder;
        [Inject] private ConnectMessage.Builder MessageBuilder;
        [Inject] private ConnectUserInfo.Builder UserInfoBuilder;

#endregion

#region Interface Implementations

        public string NetworkID => "CONNECT";

        /// <summary>
        /// A new property is created on every read and always holds Connected, so subscribers never
        /// see a status change.
        /// </summary>
        public IReadOnlyReactiveProperty<MessengerNetworkStatus> Status => new ReactiveProperty<MessengerNetworkStatus>(MessengerNetworkStatus.Connected);

        public IUserInfo LocalUser { get; private set; }

        public IObservable<IConversation> Conversations => _conversations;

        [CanBeNull]
        public IConversation GetOrCreateConversationWithUser (string networkUserID) {
            // new Guid throws FormatException when the ID is not a valid GUID string; GetUserInfo
            // behaves the same way.
            Guid userID = new Guid(networkUserID);
            if(_conversationByUser.TryGetValue(userID, out ConnectConversation value))
                return value;
            // The lookup on the next line succeeds only if the new conversation has passed through
            // the OnLogin pipeline into _conversationByUser before this call returns; otherwise
            // the indexer throws KeyNotFoundException.
            ChatSystem.CreateEmptyConversation(userID);
            return _conversationByUser[userID];
        }

        public void LoadMoreConversations() {
        }

        public IObservable<IMessage> OnMessageReceived => _onMessageReceived;

        public void ShowConfigurationOptions() {
            // no configuration options available
        }

        public IObservable<IUserInfo> Contacts => _contacts;

        [CanBeNull]
        public IUserInfo GetUserInfo (string networkUserID) => UserInfoBuilder.Build(new Guid(networkUserID));

#endregion

        public void OnLogin (Guid userID) {
            LocalUser = UserInfoBuilder.Build(userID);
            // Merging loaded conversations with later additions gives one stream, and Do records
            // each conversation in the index before the ReplaySubject passes it on.
            ChatSystem.GetAllConversations()
                .Merge(ChatSystem.OnConversationAdded)
                .Select(ConversationBuilder.Build)
                .Do(c => _conversationByUser[c.ChatPartnerUserID] = c)
                .Cast<ConnectConversation, IConversation>()
                .Subscribe(_conversations);
            // Dropping messages whose sender is the local user means OnMessageReceived reports
            // only incoming messages.
            ChatSystem.OnMessageAdded
                .Where(m => m.SenderID != UserService.LocalUserID)
                .Select(MessageBuilder.Build)
                .Subscribe(_onMessageReceived);
            // Only contacts whose network user carries this gateway's "CONNECT" network ID are
            // kept, and their stored string IDs are parsed back into GUIDs.
            Database.Read(db => db.NetworkContacts
                    .Select(nc => nc.NetworkUser)
                    .Where(nu => nu.NetworkID == "CONNECT")
                    .Select(nu => new Guid(nu.NetworkUserID)))
                .Select(UserInfoBuilder.Build)
                .Subscribe(_contacts);
        }

    }

}
