/*
 * Plain text message content whose description is the text itself, so a null text gives a null
 * description.
 */
using Connect.MessengerNetwork.Interfaces;
using JetBrains.Annotations;

namespace Connect.MessengerNetwork.Types.MessageContents
{
    public class MessageContentText : IMessageContent
    {
        public string Text { get; }

        public MessageContentText(string text)
        {
            Text = text;
        }

        [Pure]
        public string GetDescription() => Text;
    }
}
