using Connect.MessengerNetwork.Interfaces;
using UniRx;

namespace Connect.MessengerNetwork.Internal
{
    internal partial class MessageNetworkService
    {
        /// <summary>
        /// Makes the gateway's network available: its conversations, contacts and incoming messages
        /// are wrapped into the UI models and merged into the service's streams.
        /// </summary>
        private void RegisterMessengerGateway(IMessengerNetworkGateway gateway)
        {
            // Kept so lookups by network ID and LoadMoreConversations can reach this gateway.
            _registeredGateways.Add(gateway);

            // Each item is wrapped together with its gateway so the model knows which network it
            // belongs to. A gateway that emits during Subscribe needs the builders already
            // injected.
            gateway.Conversations
                .Select(conversation => ConversationBuilder.Build(conversation, gateway))
                .Subscribe(_conversations.OnNext);

            gateway.Contacts
                .Select(userInfo => NetworkUserInfoBuilder.Build(userInfo, gateway))
                .Subscribe(_contacts.OnNext);

            // Forwarded into a plain Subject, so only listeners subscribed at that moment receive
            // the message.
            gateway.OnMessageReceived
                .Select(message => MessageBuilder.Build(message, gateway))
                .Subscribe(_onMessageReceived.OnNext);
        }
    }
}
