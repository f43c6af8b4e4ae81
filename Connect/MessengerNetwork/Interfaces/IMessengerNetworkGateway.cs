/*
 * What a network gateway exposes: its ID, a reactive status and the local user, and streams of
 * conversations, contacts and received messages. It also offers lookups by network user ID that
 * may return null, and calls to load more conversations or show configuration options.
 */
using System;
using JetBrains.Annotations;
using UniRx;

namespace Connect.MessengerNetwork.Interfaces
{
    /// <summary>
    /// One messenger network (Connect, SMS, Facebook, ...), as seen by the MessengerNetworkService.
    /// </summary>
    public interface IMessengerNetworkGateway
    {
        string NetworkID { get; }
        IReadOnlyReactiveProperty<MessengerNetworkStatus> Status { get; }
        IUserInfo LocalUser { get; }

        IObservable<IConversation> Conversations { get; }
        [CanBeNull] IConversation GetOrCreateConversationWithUser(string networkUserID);
        void LoadMoreConversations();
        IObservable<IMessage> OnMessageReceived { get; }

        void ShowConfigurationOptions();

        IObservable<IUserInfo> Contacts { get; }
        [CanBeNull] IUserInfo GetUserInfo(string networkUserID);
    }
}
