/*
 * Represents one SMS thread with a single partner, backed by the message deque, last-message
 * properties and status that ConversationProperties creates from the local user. The Builder wires
 * the commands: older-message loading and image sending are disabled, and mark-as-read comes from
 * the properties. The send command builds and sends an SMS, then feeds it to the same internal add
 * command that SMSRepository uses for loaded and incoming messages.
 */
using System;
using System.Linq;
using Connect.GUISupport;
using Connect.MessengerNetwork.Helpers;
using Connect.MessengerNetwork.Interfaces;
using Connect.MessengerNetwork.SMS.Internal;
using Connect.MessengerNetwork.Types;
using Connect.MessengerNetwork.Types.MessageContents;
using Connect.NativePluginInteraction.Messages;
using Connect.NativePluginInteraction.Plugins;
using Connect.Utilities;
using Connect.Utilities.Collections;
using Connect.Utilities.ExtensionMethods;
using UniRx;
using Zenject;

namespace Connect.MessengerNetwork.SMS.Types
{
    public class SMSConversation : IConversation
    {
        public IUserInfo ChatPartner { get; }
        public IReadOnlyReactiveDeque<IMessage> Messages { get; }
        public IReadOnlyReactiveProperty<IMessage> MyLastMessage { get; }
        public IReadOnlyReactiveProperty<IMessage> TheirLastMessage { get; }
        public IReadOnlyReactiveProperty<ConversationStatus> ConversationStatus { get; }
        public ReactiveCommand LoadOlderMessagesCommand { get; }
        public ReactiveCommand MarkAsReadCommand { get; }
        public ReactiveCommand<string> SendTextMessageCommand { get; }
        public ReactiveCommand<URL> SendImageCommand { get; }
        /// <summary>
        /// Always null for SMS conversations.
        /// </summary>
        public ReactiveCommand<Google.Protobuf.IMessage> SendSpecialPayloadCommand => null;


        public SMSConversation(
            IUserInfo chatPartner,
            IReadOnlyReactiveDeque<IMessage> messages,
            IReadOnlyReactiveProperty<IMessage> myLastMessage,
            IReadOnlyReactiveProperty<IMessage> theirLastMessage,
            IReadOnlyReactiveProperty<ConversationStatus> conversationStatus,
            ReactiveCommand loadOlderMessagesCommand,
            ReactiveCommand markAsReadCommand,
            ReactiveCommand<string> sendTextMessageCommand,
            ReactiveCommand<URL> sendImageCommand,
            ReactiveCommand<IMessage> addMessageCommand
        )
        {
            ChatPartner = chatPartner;
            Messages = messages;
            MyLastMessage = myLastMessage;
            TheirLastMessage = theirLastMessage;
            ConversationStatus = conversationStatus;
            LoadOlderMessagesCommand = loadOlderMessagesCommand;
            MarkAsReadCommand = markAsReadCommand;
            SendTextMessageCommand = sendTextMessageCommand;
            SendImageCommand = sendImageCommand;
            AddMessageCommand = addMessageCommand;
        }

        /// <summary>
        /// Adds an already built message to this conversation. It is kept internal, outside the
        /// IConversation members.
        /// </summary>
        internal ReactiveCommand<IMessage> AddMessageCommand { get; }


        internal class Builder
        {
            [Inject] private AndroidUserRepository AndroidUserRepository;
            [Inject] private SMSMessage.Builder SMSMessageBuilder;

            public SMSConversation Build(string chatPartnerPhoneNumber, IUserInfo chatPartner)
            {
                var properties = ConversationProperties.Create(AndroidUserRepository.LocalUser);
                return new SMSConversation(
                    chatPartner,
                    properties.Messages,
                    properties.MyLastMessage,
                    properties.TheirLastMessage,
                    properties.ConversationStatus,
                    Command.CreateDisabled(),
                    properties.MarkAllAsReadCommand,
                    GetSendMessageCommand(properties.AddNewMessageCommand, chatPartnerPhoneNumber),
                    Command.CreateDisabled<URL>(),
                    properties.AddNewMessageCommand
                );
            }

            private ReactiveCommand<string> GetSendMessageCommand(
                ReactiveCommand<IMessage> addMessageCommand,
                string chatPartnerPhoneNumber
            )
            {
                // Tracks when the appendix last appeared in this conversation. MinValue means
                // never, so the first message with room for the appendix gets it.
                var lastAppendixTime = DateTime.MinValue;
                // Any added message whose text contains the appendix moves this time to that
                // message's TimeSent value, if one is set. This includes messages loaded from
                // storage, incoming messages and messages sent from here.
                addMessageCommand.Subscribe(
                    message =>
                    {
                        if ((message?.Content as MessageContentText)?.Text.Contains(" (sent by connect)") ?? false)
                        {
                            if (message.TimeSent?.Value is DateTime timeSent) lastAppendixTime = timeSent;
                        }
                    }
                );

                return Command.Create<string>(
                    text =>
                    {
                        // Length budget: one segment holds 160 characters and two hold 306. Each
                        // further segment adds 153, the usual concatenated SMS sizes.
                        const int smsSegmentLength = 160;
                        const int maxSmartSmsLength = 306;

                        var rest = text.Length;
                        int charsLeft;
                        if (rest <= smsSegmentLength)
                        {
                            charsLeft = smsSegmentLength - rest;
                        }
                        else if (rest <= maxSmartSmsLength)
                        {
                            charsLeft = maxSmartSmsLength - rest;
                        }
                        else
                        {
                            rest = rest - maxSmartSmsLength;
                            // Free space left in the last 153-character segment. For example, 400
                            // characters leave 94 after the first 306, so 59 are free, while 459
                            // leave exactly 0.
                            charsLeft = (153 - rest % 153) % 153;
                        }

                        // The 18-character appendix is added only if it fits without starting
                        // another segment and none was seen in the last six hours. For example,
                        // 142 characters grow to exactly 160, but 150 leave only 10 free.
                        if (charsLeft >= " (sent by connect)".Length &&
                            DateTime.UtcNow - lastAppendixTime > TimeSpan.FromHours(6))
                        {
                            text += " (sent by connect)";
                        }

                        // Executing the add command also runs the subscription above, so a message
                        // that carried the appendix restarts the six-hour window.
                        addMessageCommand.Execute(SMSMessageBuilder.BuildAndSend(chatPartnerPhoneNumber, text));
                    }
                );
            }
        }
    }
}
