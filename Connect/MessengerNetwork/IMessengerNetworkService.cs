using System;
using Connect.Common;
using Connect.MessengerNetwork.Models;
using JetBrains.Annotations;
using UniRx;

namespace Connect.MessengerNetwork
{
    /// <summary>
    /// All messenger networks behind one facade: their conversations, contacts and the conversation the user is looking at.
    /// </summary>
    public interface IMessengerNetworkService
    {
        IObservable<Conversation> Conversations { get; }
        IObservable<ConversationInfo> ConversationInfos { get; }
        IObservable<Message> OnMessageReceived { get; }
        /// <summary>
        /// May return null, so callers must check.
        /// </summary>
        [CanBeNull] Conversation GetOrCreateConversationWithUser(NetworkUser networkUser);
        /// <summary>
        /// Results arrive through Conversations, not from this call.
        /// </summary>
        void LoadMoreConversations();

        IObservable<NetworkUserInfo> Contacts { get; }
        [CanBeNull] NetworkUserInfo GetUserInfo(NetworkUser networkUser);

        void ShowConfigurationOptions(string networkID);
        IReadOnlyReactiveProperty<MessengerNetworkStatus> NetworkStatus(string networkID);

        /// <summary>
        /// Writable so the UI can set which conversation is open.
        /// </summary>
        ReactiveProperty<Conversation> ActiveConversation { get; }
    }
}
