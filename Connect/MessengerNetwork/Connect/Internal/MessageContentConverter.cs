/*
 * Converts a packed chat message payload into the client's message content object. Convert unpacks
 * the payload and branches on its concrete type. Some content objects are built in place, and the
 * rest come from builders that Zenject injects into fields, so those fields must be filled before
 * Convert is called. A payload of any other type throws.
 */
using System;
using Connect.Localization;
using Connect.MessengerNetwork.Connect.Internal;
using Connect.MessengerNetwork.Interfaces;
using Connect.MessengerNetwork.Internal;
using Connect.MessengerNetwork.Types;
using Connect.MessengerNetwork.Types.MessageContents;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Connect.Utilities;
using Zenject;
using MessageContentText =
    Connect.MessengerNetwork.Types.MessageContents.MessageContentText;
using MessageContentExternalImage =
    Connect.MessengerNetwork.Types.MessageContents.MessageContentExternalImage;

namespace Connect.MessengerNetwork.Connect.Internal {
    internal class MessageContentConverter {
        /// <summary>
        /// These builder fields are filled by injection, not by a constructor; if one were left
        /// unset, the failure would show only when a payload of its type arrives.
        /// </summary>
        [Inject] private MessageContentImage.Builder MessageContentImageBuilder;
        [Inject] private Games.Types.MessageContentPlayRequest.Builder MessageContentPlayRequestBuilder;

        [Inject]
        private MessageContents.MessageContentLogFileRequest.Builder MessageContentLogFileRequestBuilder;

        [Inject] private MessageContents.MessageContentSticker.Builder MessageContentStickerBuilder;

        public IMessageContent Convert(Any payload) {
            // A type pattern never matches null, so a null result from Unpack falls through to the
            // default case.
            switch (Any.Unpack(payload)) {
                case ChatMessagePayloadText text:
                    return new MessageContentText(text.Text);
                case ChatMessagePayloadImage image:
                    return MessageContentImageBuilder.Build(image);
                case ChatMessagePayloadAssetImage assetImage:
                    return new MessageContentAssetImage(assetImage.AssetBundleType, assetImage.TextureId);
                case ChatMessagePayloadExternalImage externalImage:
                    return new MessageContentExternalImage(externalImage.Url);
                case ChatMessagePayloadPlayRequest playRequest:
                    // The builder receives only the play id, converted to a Guid, and no other
                    // payload field.
                    return MessageContentPlayRequestBuilder.Build(playRequest.PlayId.ToGuid());
                case ChatMessagePayloadLogFile chatMessagePayloadLogFile:
                    return new MessageContents.MessageContentLogFile() {
                        FileID = chatMessagePayloadLogFile.FileId.ToGuid()
                    };
                // The converter reads nothing from this payload, so it is discarded.
                case ChatMessagePayloadLogFileRequest _:
                    return MessageContentLogFileRequestBuilder.Build();
                case ChatMessagePayloadSticker chatMessagePayloadSticker:
                    return MessageContentStickerBuilder.Build(chatMessagePayloadSticker);
                default:
                    throw new ArgumentException("Unhandled ChatMessagePayload");
            }
        }
    }
}
