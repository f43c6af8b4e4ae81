/*
 * Exposes the SMS repositories through IMessengerNetworkGateway under the network ID "SMS".
 * Conversations, incoming messages, contacts and user lookups are forwarded to SMSRepository and
 * AndroidUserRepository, with the concrete types exposed as their interfaces.
 */
using System;
using Connect.DependencyInjection;
using Connect.GUISupport;
using Connect.MessengerNetwork.Interfaces;
using Connect.MessengerNetwork.SMS.Internal;
using Connect.MessengerNetwork.SMS.Types;
using Connect.MessengerNetwork.Types;
using JetBrains.Annotations;
using UniRx;
using Zenject;

namespace Connect.MessengerNetwork.SMS
{
    [AndroidClass]
    internal class MessengerNetworkGateway : IMessengerNetworkGateway
    {
        [Inject] private SMSRepository SMSRepository;
        [Inject] private AndroidUserRepository AndroidUserRepository;

        public string NetworkID => "SMS";
        /// <summary>
        /// Each read creates a new property that holds Authenticated.
        /// </summary>
        public IReadOnlyReactiveProperty<MessengerNetworkStatus> Status => new ReactiveProperty<MessengerNetworkStatus>(MessengerNetworkStatus.Authenticated);

        public IUserInfo LocalUser => AndroidUserRepository.LocalUser;

        public IObservable<IConversation> Conversations => SMSRepository.Conversations.Cast<SMSConversation, IConversation>();

        /// <summary>
        /// Returns null when the ID does not belong to a contact-list user or when that contact has
        /// no phone numbers.
        /// </summary>
        [CanBeNull]
        public IConversation GetOrCreateConversationWithUser(string networkUserID)
            => SMSRepository.GetOrCreateConversation(networkUserID);


        public void LoadMoreConversations()
        {
        }

        public IObservable<IMessage> OnMessageReceived => SMSRepository.OnMessageReceived;


        public void ShowConfigurationOptions()
        {
        }

        public IObservable<IUserInfo> Contacts => AndroidUserRepository.Users.Cast<AndroidUserInfo, IUserInfo>();

        /// <summary>
        /// Placeholder users made for unknown numbers are not found by ID.
        /// </summary>
        [CanBeNull]
        public IUserInfo GetUserInfo(string networkUserID)
            => AndroidUserRepository.GetUserInfo(networkUserID);
    }
}
