/*
 * A list-entry view model summarizes a Conversation for the chat overview: network icon, badge
 * count and badge background, chat partner details, and previews of the last message from each
 * side. Builder derives every piece from the conversation's reactive properties and injected
 * sprite providers. Builder also creates a command that makes the conversation active in the
 * messenger service and asks for messenger tab focus. The constructor turns each last-message
 * stream into text, date and formatted-date streams. Builder caches nothing, so every Build call
 * creates a new instance with its own subscriptions.
 */
using System;
using Connect.Common;
using Connect.GUISupport;
using Connect.MessengerNetwork.Interfaces;
using Connect.UnityBridge.Provider;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;
using UnityEngine;
using Zenject;

namespace Connect.MessengerNetwork.Models
{
    public class ConversationInfo : ViewModel
    {
        public ConversationInfo(
            IObservable<Sprite> networkIcon,
            IReadOnlyReactiveProperty<int> notificationCount,
            IReadOnlyReactiveProperty<Sprite> notificationCountBackground,
            NetworkUserInfo chatPartnerInfo,
            IObservable<Message> myLastMessage,
            IObservable<Message> theirLastMessage,
            ReactiveCommand makeActiveCommand)
        {
            NetworkIcon = networkIcon;
            NotificationCount = notificationCount;
            NotificationCountBackground = notificationCountBackground;
            ChatPartnerName = chatPartnerInfo.Name;
            ChatPartnerPhoto = chatPartnerInfo.Photo;
            ChatPartnerNetworkUser = chatPartnerInfo.NetworkUser;
            // A null message gives null text; otherwise the content supplies its own description,
            // for example the translated "R.Image" label for asset images.
            MyLastMessageText = myLastMessage.Select(x => x?.Content.GetDescription());
            // The result follows the message's own TimeSent property, so the date updates when the
            // sent time arrives after the message itself.
            MyLastMessageDate = myLastMessage.Then(x => x?.TimeSent).ToReactiveProperty();
            // A missing date gives null text rather than a formatted string.
            MyLastMessageDateText = MyLastMessageDate.Select(x => x?.ToSmartTimeString());
            TheirLastMessageText = theirLastMessage.Select(x => x?.Content.GetDescription());
            TheirLastMessageDate = theirLastMessage.Then(x => x?.TimeSent).ToReactiveProperty();
            TheirLastMessageDateText = TheirLastMessageDate.Select(x => x?.ToSmartTimeString());
            MakeActiveCommand = makeActiveCommand;
        }

        public IObservable<Sprite> NetworkIcon { get; }
        public IReadOnlyReactiveProperty<int> NotificationCount { get; }
        public IReadOnlyReactiveProperty<Sprite> NotificationCountBackground { get; }
        public IReadOnlyReactiveProperty<string> ChatPartnerName { get; }
        public ScaledTextureLoader ChatPartnerPhoto { get; }
        public NetworkUser ChatPartnerNetworkUser { get; }
        public IObservable<string> MyLastMessageText { get; }
        public IReadOnlyReactiveProperty<DateTime?> MyLastMessageDate { get; }
        public IObservable<string> MyLastMessageDateText { get; }
        public IObservable<string> TheirLastMessageText { get; }
        public IReadOnlyReactiveProperty<DateTime?> TheirLastMessageDate { get; }
        public IObservable<string> TheirLastMessageDateText { get; }

        public ReactiveCommand MakeActiveCommand { get; }

        /// <summary>
        /// The copy is shallow: it shares every observable, the photo loader and the command with
        /// the original.
        /// </summary>
        public new ConversationInfo Clone() => (ConversationInfo)MemberwiseClone();

        public class Builder
        {
            [Inject] private IFocusObjectProvider FocusObjectProvider;
            [Inject] private IMessengerNetworkService MessengerNetworkService;
            [Inject] private INetworkSpriteProvider NetworkSpriteProvider;
            [Inject] private INotificationCountSpriteProvider NotificationCountSpriteProvider;

            public ConversationInfo Build(Conversation conversation)
            {
                return new ConversationInfo(
                    GetNetworkIcon(conversation),
                    GetNotificationCount(conversation),
                    GetNotificationCountBackground(conversation),
                    conversation.ChatPartner,
                    conversation.MyLastMessage,
                    conversation.TheirLastMessage,
                    GetMakeActiveCommand(conversation)
                );
            }

            private IObservable<Sprite> GetNetworkIcon(Conversation conversation)
            {
                return NetworkSpriteProvider.GetSmallNetworkSprite(conversation.NetworkID);
            }

            private IReadOnlyReactiveProperty<int> GetNotificationCount(Conversation conversation)
            {
                // DisplayCount throws for status types it does not handle, and that exception
                // surfaces through this stream.
                return conversation.ConversationStatus.Select(s => s.DisplayCount()).ToReactiveProperty();
            }

            private IReadOnlyReactiveProperty<Sprite> GetNotificationCountBackground(Conversation conversation)
            {
                return
                    conversation.ConversationStatus.Then(s =>
                    {
                        var type = s.StatusType;
                        // A responded conversation shows no badge background: one null sprite is
                        // emitted.
                        if (type == Common.ConversationStatusType.Responded)
                            return global::Connect.Utilities.ExtensionMethods.Reactive.Extensions.YieldObservable<Sprite>(null);
                        
                        // Other status types pick a color from the status type and ask for a
                        // single-character badge sprite in that color.
                        var color = type.GetNotificationCountColor();
                        return NotificationCountSpriteProvider.GetNotificationCountSprite(NotificationCountShape.SingleCharacter, color);
                    }).ToReactiveProperty();
            }

            private ReactiveCommand GetMakeActiveCommand(Conversation conversation)
            {
                return Command.Create(() =>
                {
                    // The conversation is set active before focus is requested, so when the tab
                    // gains focus the active conversation is already the new one, for example for
                    // the service's SMS-mode check.
                    MessengerNetworkService.ActiveConversation.Value = conversation;
                    FocusObjectProvider.RequestFocus(FocusObject.MessengerTab);
                });
            }
        }
    }
}
