/*
 * A chat view model wraps one gateway conversation and exposes its messages, its last messages
 * from each side, its status, the text being typed and the chat commands. Builder creates at most
 * one view model for each underlying IConversation while that object is alive, using a weak
 * reference cache. Network message objects are turned into Message view models through the cached
 * Message.Builder. Where the network conversation supplies no command, a disabled command takes
 * its place. Sending text reads CurrentlyEnteredText when the command runs.
 */
using Connect.Common;
using Connect.GUISupport;
using Connect.MessengerNetwork.Interfaces;
using Connect.MessengerNetwork.Types;
using Connect.MessengerNetwork.Types.MessageContents;
using Connect.Utilities;
using Connect.Utilities.Collections;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.Utilities.Extensions;
using Google.Protobuf;
using UniRx;
using Zenject;

namespace Connect.MessengerNetwork.Models
{
    public class Conversation : ViewModel
    {
        public string NetworkID { get; private set; }
        public NetworkUserInfo ChatPartner { get; private set; }
        public IReadOnlyReactiveDeque<Message> Messages { get; private set; }
        public IReadOnlyReactiveProperty<Message> MyLastMessage { get; private set; }
        public IReadOnlyReactiveProperty<Message> TheirLastMessage { get; private set; }
        public IReadOnlyReactiveProperty<ConversationStatus> ConversationStatus { get; private set; }
        public ReactiveProperty<string> CurrentlyEnteredText { get; private set; }

        public ReactiveCommand LoadOlderMessagesCommand { get; private set; }
        public ReactiveCommand MarkAsReadCommand { get; private set; }
        public ReactiveCommand SendTextMessageCommand { get; private set; }
        public ReactiveCommand<URL> SendImageCommand { get; private set; }
        public ReactiveCommand<Google.Protobuf.IMessage> SendSpecialPayloadCommand { get; private set; }

        internal class Builder
        {
            [Inject] private Message.Builder MessageBuilder;
            [Inject] private NetworkUserInfo.Builder NetworkUserInfoBuilder;

            public Conversation Build(IConversation networkConversation, IMessengerNetworkGateway gateway)
            {
                // The factory runs only on a cache miss, so repeated Build calls for the same
                // conversation object share one view model and one CurrentlyEnteredText.
                return _cache.Lookup(networkConversation, () =>
                {
                    var vm = new Conversation();
                    vm.NetworkID = gateway.NetworkID;
                    vm.ChatPartner = NetworkUserInfoBuilder.Build(networkConversation.ChatPartner, gateway);
                    // Messages stay a projection of the network deque, so each element is built
                    // through the Message cache rather than copied once.
                    vm.Messages = networkConversation.Messages.Select(msg => MessageBuilder.Build(msg, gateway));
                    // Null last messages are filtered out, so the property keeps the previous
                    // message instead of turning null; it starts as null until the first non-null
                    // message arrives.
                    vm.MyLastMessage = networkConversation.MyLastMessage.WhereNotNull().Select(msg => MessageBuilder.Build(msg, gateway)).ToReactiveProperty();
                    vm.TheirLastMessage = networkConversation.TheirLastMessage.WhereNotNull().Select(msg => MessageBuilder.Build(msg, gateway)).ToReactiveProperty();
                    vm.ConversationStatus = networkConversation.ConversationStatus;
                    vm.CurrentlyEnteredText = new ReactiveProperty<string>();

                    // Any command the network leaves null becomes a disabled one, so UI bindings
                    // always get a non-null command.
                    vm.LoadOlderMessagesCommand = networkConversation.LoadOlderMessagesCommand ?? Command.CreateDisabled();
                    vm.MarkAsReadCommand = networkConversation.MarkAsReadCommand ?? Command.CreateDisabled();
                    // The entered text is read when the command executes, not when it is built.
                    // The text is not cleared afterwards.
                    vm.SendTextMessageCommand = new ReactiveCommand().WithSubscription(() => networkConversation.SendTextMessageCommand.Execute(vm.CurrentlyEnteredText.Value));
                    vm.SendImageCommand = networkConversation.SendImageCommand ?? Command.CreateDisabled<URL>();
                    vm.SendSpecialPayloadCommand = networkConversation.SendSpecialPayloadCommand ?? Command.CreateDisabled<Google.Protobuf.IMessage>();
                    return vm;
                });
            }

            /// <summary>
            /// Keys are held weakly, so a view model can be built anew once its network
            /// conversation has been collected.
            /// </summary>
            readonly WeakReferenceCache<IConversation, Conversation> _cache = new WeakReferenceCache<IConversation, Conversation>();
        }
    }
}
