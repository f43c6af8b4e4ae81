/*
 * An SMS message record whose delivery timestamps are reactive properties. Builder creates it from
 * three sources: stored messages in a loaded thread, incoming texts, and texts sent from the app.
 * Each build sets the sender to the local user or the conversation partner and uses an Android
 * timestamp as ConversationIndex. A sent message is returned at once, and its server and receiver
 * times are filled in later as the plugin reports results.
 */
using System;
using System.Linq;
using Connect.MessengerNetwork.Interfaces;
using Connect.MessengerNetwork.SMS.Internal;
using Connect.MessengerNetwork.Types.MessageContents;
using Connect.NativePluginInteraction.Messages;
using Connect.NativePluginInteraction.Plugins;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods;
using UniRx;
using Zenject;

namespace Connect.MessengerNetwork.SMS.Types
{
    public class SMSMessage : IMessage
    {
        public long ConversationIndex { get; }
        public IUserInfo Sender { get; }
        public IMessageContent Content { get; }
        public IReadOnlyReactiveProperty<DateTime?> TimeSent { get; }
        public IReadOnlyReactiveProperty<DateTime?> TimeReachedServer { get; }
        public IReadOnlyReactiveProperty<DateTime?> TimeReachedReceiver { get; }
        public IReadOnlyReactiveProperty<DateTime?> TimeSeenByReceiver { get; }

        public void MarkAsRead()
        {
        }


        public SMSMessage(
            long conversationIndex,
            IUserInfo sender,
            IMessageContent content,
            IReadOnlyReactiveProperty<DateTime?> timeSent,
            IReadOnlyReactiveProperty<DateTime?> timeReachedServer,
            IReadOnlyReactiveProperty<DateTime?> timeReachedReceiver,
            IReadOnlyReactiveProperty<DateTime?> timeSeenByReceiver
        )
        {
            ConversationIndex = conversationIndex;
            Sender = sender;
            Content = content;
            TimeSent = timeSent;
            TimeReachedServer = timeReachedServer;
            TimeReachedReceiver = timeReachedReceiver;
            TimeSeenByReceiver = timeSeenByReceiver;
        }


        internal class Builder
        {
            [Inject] private AndroidUserRepository AndroidUserRepository;
            [Inject] private AndroidSMSPlugin AndroidSMSPlugin;

            public SMSMessage Build(SmsMessage nativeMessage, SMSConversation conversation)
            {
                // Date feeds timeSent and DateSent feeds timeReachedReceiver. For outgoing
                // messages TimeSent becomes Date; for incoming ones it becomes DateSent.
                var timeSent = DateTimeUtils.FromAndroidTimestamp(nativeMessage.Date);
                var timeReachedReceiver = DateTimeUtils.FromAndroidTimestamp(nativeMessage.DateSent);
                var lastActivityTime = nativeMessage.Outgoing ? timeSent : timeReachedReceiver;

                // Only incoming messages already marked read get a seen time, which reuses Date;
                // all others stay null.
                var timeReadByReceiver = new ReactiveProperty<DateTime?>();
                if (!nativeMessage.Outgoing && nativeMessage.Read) timeReadByReceiver.Value = timeSent;


                // The stored Date doubles as the conversation index. TimeReachedServer gets the
                // DateSent value, and TimeReachedReceiver stays null.
                return new SMSMessage(
                    nativeMessage.Date,
                    nativeMessage.Outgoing ? AndroidUserRepository.LocalUser : conversation.ChatPartner,
                    new MessageContentText(nativeMessage.Body),
                    new ReactiveProperty<DateTime?>(lastActivityTime),
                    new ReactiveProperty<DateTime?>(timeReachedReceiver),
                    new ReactiveProperty<DateTime?>(),
                    timeReadByReceiver
                );
            }

            public SMSMessage Build(IncomingSms nativeMessage, SMSConversation conversation)
            {
                var timeSent = DateTimeUtils.FromAndroidTimestamp(nativeMessage.Date);
                var timeSeenByReceiver = new ReactiveProperty<DateTime?>();

                // First() limits this to the next mark-as-read after the message is built, so
                // later mark-as-read commands do not move the seen time.
                conversation.MarkAsReadCommand.First()
                    .Subscribe(s => timeSeenByReceiver.Value = DateTime.UtcNow);

                // Sent and reached-server both take the message Date. Reached-receiver is the
                // moment the text was built here.
                return new SMSMessage(
                    nativeMessage.Date,
                    conversation.ChatPartner,
                    new MessageContentText(nativeMessage.Body),
                    new ReactiveProperty<DateTime?>(timeSent),
                    new ReactiveProperty<DateTime?>(timeSent),
                    new ReactiveProperty<DateTime?>(DateTime.UtcNow),
                    timeSeenByReceiver
                );
            }

            public SMSMessage BuildAndSend(string chatPartnerPhoneNumber, string outgoingText)
            {
                // Both start null and are set when a plugin result reports the SMS as sent or
                // delivered. A result with both flags sets both to the same instant.
                var timeReachedServer = new ReactiveProperty<DateTime?>();
                var timeReachedReceiver = new ReactiveProperty<DateTime?>();
                AndroidSMSPlugin.SendSMS(chatPartnerPhoneNumber, outgoingText)
                    .Subscribe(result =>
                        {
                            if (result.Sent) timeReachedServer.Value = DateTime.UtcNow;
                            if (result.Delivered) timeReachedReceiver.Value = DateTime.UtcNow;
                        }
                    );

                // Returned before any send result arrives, so the index and TimeSent are the
                // moment of sending. The text includes any appendix the conversation added.
                return new SMSMessage(
                    DateTime.UtcNow.ToAndroidTimestamp(),
                    AndroidUserRepository.LocalUser,
                    new MessageContentText(text: outgoingText),
                    new ReactiveProperty<DateTime?>(DateTime.UtcNow),
                    timeReachedServer,
                    timeReachedReceiver,
                    new ReactiveProperty<DateTime?>()
                );
            }
        }
    }
}
