/*
 * Routes per-user requests from the UI to the messenger gateway whose NetworkID matches, and wraps
 * what that gateway returns in view models through injected builders. Gateways are looked up in
 * _registeredGateways. Injection hands each injected gateway to RegisterMessengerGateway, in list
 * order. Conversations and contacts are replay subjects, so a late subscriber still gets every
 * item pushed so far, while received messages go through a plain subject that only reaches current
 * subscribers. ActiveConversation is state shared with ConversationInfo's make-active command, and
 * it also drives the Android keyboard's SMS mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.Common;
using Connect.DependencyInjection;
using Connect.MessengerNetwork.Interfaces;
using Connect.MessengerNetwork.Models;
using Connect.NativePluginInteraction.Plugins;
using Connect.UnityBridge.Provider;
using Connect.Utilities.ExtensionMethods.Reactive;
using JetBrains.Annotations;
using UniRx;
using Zenject;
// ReSharper disable ImplicitlyCapturedClosure

namespace Connect.MessengerNetwork.Internal
{
    internal partial class MessageNetworkService : IMessengerNetworkService
    {
        [Inject] private Conversation.Builder ConversationBuilder;
        [Inject] private Message.Builder MessageBuilder;
        [Inject] private ConversationInfo.Builder ConversationInfoBuilder;
        [Inject] private NetworkUserInfo.Builder NetworkUserInfoBuilder;

        public IObservable<Conversation> Conversations { get { return _conversations; }}
        /// <summary>
        /// Each subscriber gets its own projection, so ConversationInfo.Builder, which has no
        /// cache, builds a separate ConversationInfo for every replayed conversation on every
        /// subscription.
        /// </summary>
        public IObservable<ConversationInfo> ConversationInfos { get { return _conversations.Select(ConversationInfoBuilder.Build); } }
        public IObservable<Message> OnMessageReceived { get { return _onMessageReceived; } }

        public Conversation GetOrCreateConversationWithUser(NetworkUser networkUser)
        {
            // Gives null when no gateway has this network ID or when the gateway returns no
            // conversation; otherwise the cached builder returns one view model per underlying
            // conversation object.
            var gateway = GetGateway(networkUser.NetworkID);
            var conversation = gateway?.GetOrCreateConversationWithUser(networkUser.NetworkUserID);
            return conversation == null ? null : ConversationBuilder.Build(conversation, gateway);
        }

        public void LoadMoreConversations()
        {
            // Every registered gateway is asked, in collection order; this method itself returns
            // nothing, and new conversations are not pushed here.
            foreach (var g in _registeredGateways)
                g.LoadMoreConversations();
        }

        public IObservable<NetworkUserInfo> Contacts { get { return _contacts; } }
        
        public NetworkUserInfo GetUserInfo(NetworkUser networkUser)
        {
            var gateway = GetGateway(networkUser.NetworkID);
            var userInfo = gateway?.GetUserInfo(networkUser.NetworkUserID);
            return userInfo == null ? null : NetworkUserInfoBuilder.Build(userInfo, gateway);
        }

        public void ShowConfigurationOptions(string networkID)
        {
            GetGateway(networkID)?.ShowConfigurationOptions();
        }

        public IReadOnlyReactiveProperty<MessengerNetworkStatus> NetworkStatus(string networkID)
        {
            // An unknown network ID gets a new property fixed at NotInstalled, a separate instance
            // on every call, so nothing should rely on it ever changing.
            return GetGateway(networkID)?.Status ?? new ReactiveProperty<MessengerNetworkStatus>(MessengerNetworkStatus.NotInstalled);
        }

        public ReactiveProperty<Conversation> ActiveConversation { get; } = new ReactiveProperty<Conversation>();
        
        [Inject]
        private void SetNativePluginMode([InjectOptional] AndroidKeyboardPlugin plugin, IFocusObjectProvider focusObjectProvider)
        {
            // Without the keyboard plugin no subscription is made, and ActiveConversation then has
            // no effect on the keyboard.
            if(plugin == null) return;
            // A null active conversation counts as not SMS, because the null-conditional gives
            // null, which is not equal to "SMS".
            var convIsSMS = ActiveConversation.Select(c => c?.NetworkID == "SMS");
            var convTabIsFocused = focusObjectProvider.CurrentFocusObject.Is(FocusObject.MessengerTab);
            // The plugin is in SMS mode only while both flags are true, so switching the
            // conversation or moving focus off the messenger tab turns it off.
            convIsSMS.And(convTabIsFocused).Subscribe(b =>  plugin.SMSMode = b);

        }

        private readonly ReactiveCollection<IMessengerNetworkGateway> _registeredGateways = new ReactiveCollection<IMessengerNetworkGateway>();
        private readonly ReplaySubject<Conversation> _conversations = new ReplaySubject<Conversation>();
        /// <summary>
        /// Unbounded replay: every contact pushed is kept and sent again to each new subscriber.
        /// </summary>
        private readonly ReplaySubject<NetworkUserInfo> _contacts = new ReplaySubject<NetworkUserInfo>();
        private readonly Subject<Message> _onMessageReceived = new Subject<Message>();

        [Inject]
        private void RegisterGateways(List<IMessengerNetworkGateway> gateways)
        {
            gateways.ForEach(RegisterMessengerGateway);
        }

        [CanBeNull]
        private IMessengerNetworkGateway GetGateway(string networkID)
        {
            // SingleOrDefault gives null when no gateway matches and throws when two registered
            // gateways share a network ID.
            return _registeredGateways.SingleOrDefault(x => x.NetworkID == networkID);
        }
    }
}
