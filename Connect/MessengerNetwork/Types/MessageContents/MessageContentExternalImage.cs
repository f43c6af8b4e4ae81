/*
 * Image message content that refers to an image by URL. Its description is the translated image
 * label, not the address.
 */
using Connect.GUISupport;
using Connect.MessengerNetwork.Interfaces;
using Connect.Translation;
using JetBrains.Annotations;

namespace Connect.MessengerNetwork.Types.MessageContents
{
    public class MessageContentExternalImage : IMessageContent
    {
        public URL ImageURL { get; }

        public MessageContentExternalImage(string url)
        {
            ImageURL = new URL(url);
        }

        [Pure]
        public string GetDescription() => Translator.tr("R.Image");
    }
}
