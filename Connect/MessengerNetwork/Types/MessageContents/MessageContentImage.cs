/*
 * Image message content holding a file ID, dimensions, thumbnail bytes and a stream of the file's
 * URL, described by the translated image label. Its Builder turns a chat image payload into this
 * content, converting the ID to a Guid and the thumbnail to a byte array.
 */
using System;
using Connect.Files;
using Connect.GUISupport;
using Connect.MessengerNetwork.Interfaces;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Connect.Translation;
using JetBrains.Annotations;
using UniRx;
using Zenject;

namespace Connect.MessengerNetwork.Types.MessageContents
{
    public class MessageContentImage : IMessageContent
    {
        public Guid FileID { get; }
        public IObservable<URL> FileURL { get; }
        public int Width { get; }
        public int Height { get; }
        public byte[] ThumbnailBytes { get; }

        public MessageContentImage(Guid fileID, IObservable<URL> fileURL, int width, int height, byte[] thumbnailBytes)
        {
            FileID = fileID;
            FileURL = fileURL;
            Width = width;
            Height = height;
            ThumbnailBytes = thumbnailBytes;
        }

        [Pure]
        public string GetDescription() => Translator.tr("R.Image");

        internal class Builder
        {
            [Inject] private IFileService FileService = null;

            public MessageContentImage Build(ChatMessagePayloadImage image)
            {
                var fileID = image.FileId.ToGuid();
                return new MessageContentImage(
                    fileID,
                    Observable.Create<URL>(observer => FileService.GetURL(fileID).Subscribe(observer)),
                    image.Width,
                    image.Height,
                    image.ThumbnailBytes.ToByteArray());
            }
        }
    }
}
