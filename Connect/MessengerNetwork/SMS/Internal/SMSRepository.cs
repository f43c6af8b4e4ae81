/*
 * Keeps one SMSConversation per partner phone number. The conversations are filled from the stored
 * threads the SMS plugin loads after injection and from incoming texts as they arrive. Both paths
 * resolve the number through GetOrCreateConversationWithPhoneNumber, which asks
 * AndroidUserRepository for the partner, caches the new conversation and announces it on the
 * replaying Conversations subject. Incoming texts are also published on OnMessageReceived, and
 * GetOrCreateConversation lets callers start from a network user ID instead of a number.
 */
using System.Collections.Generic;
using System.Linq;
using Connect.Logging;
using Connect.MessengerNetwork.Interfaces;
using Connect.MessengerNetwork.SMS.Types;
using Connect.NativePluginInteraction.Messages;
using Connect.NativePluginInteraction.Plugins;
using Connect.Utilities.ExtensionMethods.Reactive;
using JetBrains.Annotations;
using UniRx;
using Zenject;

namespace Connect.MessengerNetwork.SMS.Internal
{
    internal class SMSRepository
    {
        [Inject] private AndroidUserRepository AndroidUserRepository;
        [Inject] private AndroidSMSPlugin AndroidSMSPlugin;
        [Inject] private SMSConversation.Builder SMSConversationBuilder;
        [Inject] private SMSMessage.Builder SMSMessageBuilder;

        public ReplaySubject<SMSConversation> Conversations { get; } = new ReplaySubject<SMSConversation>();
        public Subject<IMessage> OnMessageReceived { get; } = new Subject<IMessage>();

        /// <summary>
        /// Keyed by the exact phone number string, so two spellings of one number give two
        /// conversations.
        /// </summary>
        private readonly Dictionary<string, SMSConversation> _conversationLookup
            = new Dictionary<string, SMSConversation>();

        [Inject]
        private void Init()
        {
            AndroidSMSPlugin.LoadConversations()
                .Split()
                .Subscribe(LoadConversation);

            AndroidSMSPlugin.IncomingSMS
                .Subscribe(IntegrateMessage);
        }

        private void LoadConversation(SmsConversation nativeConversation)
        {
            // The conversation exists before its messages are built, so each message is built with
            // the conversation it belongs to.
            var conversation = GetOrCreateConversationWithPhoneNumber(nativeConversation.PartnerPhoneNumber);
            if (conversation == null) return;

            foreach (var nativeMessage in nativeConversation.Messages)
            {
                var message = SMSMessageBuilder.Build(nativeMessage, conversation);
                conversation.AddMessageCommand.Execute(message);
            }
        }

        private void IntegrateMessage(IncomingSms sms)
        {
            var conversation = GetOrCreateConversationWithPhoneNumber(sms.Address);
            if (conversation == null)
            {
                Log.Warning("Dropped incoming Sms from unknown partner {phoneNumber}", sms.Address);
                return;
            }

            var message = SMSMessageBuilder.Build(sms, conversation);
            // Subscribers to OnMessageReceived see the message before it is added to the
            // conversation's Messages.
            OnMessageReceived.OnNext(message);
            conversation.AddMessageCommand.Execute(message);
        }

        [CanBeNull]
        private SMSConversation GetOrCreateConversationWithPhoneNumber(string chatPartnerPhoneNumber)
        {
            // A hit returns without asking the user repository again. The conversation therefore
            // keeps the partner object it was created with, even if the contact list later maps
            // that number to another user.
            if (_conversationLookup.TryGetValue(chatPartnerPhoneNumber, out var existingResult)) return existingResult;


            var chatPartner = AndroidUserRepository.GetOrCreateUserWithPhoneNumber(chatPartnerPhoneNumber);
            if (chatPartner == null)
            {
                Log.Warning("Dropped SmsThread with unknown partner {phoneNumber}", chatPartnerPhoneNumber);
                return null;
            }

            var newConversation = SMSConversationBuilder.Build(chatPartnerPhoneNumber, chatPartner);
            _conversationLookup[chatPartnerPhoneNumber] = newConversation;
            Conversations.OnNext(newConversation);
            return newConversation;
        }

        [CanBeNull]
        public IConversation GetOrCreateConversation(string networkUserID)
        {
            var partner = AndroidUserRepository.GetUserInfo(networkUserID);
            if (partner == null) return null;
            // Guards First() below, which would throw on an empty array.
            if (partner.PhoneNumbers.Length == 0) return null;

            // If any of the contact's numbers already has a conversation, the first match in
            // PhoneNumbers order is returned; otherwise a new conversation is created for the
            // first number. Only contact-list users reach this point, since placeholders are never
            // put in the network ID map.
            foreach (var phoneNumber in partner.PhoneNumbers)
            {
                if (_conversationLookup.TryGetValue(phoneNumber, out var conversation))
                    return conversation;
            }

            return GetOrCreateConversationWithPhoneNumber(partner.PhoneNumbers.First());
        }
    }
}
