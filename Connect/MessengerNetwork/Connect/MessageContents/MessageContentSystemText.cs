/*
 * Wraps a plain text as message content whose description is that text unchanged.
 */
using Connect.MessengerNetwork.Interfaces;

namespace Connect.MessengerNetwork.Connect.MessageContents {

	/// <summary>
	/// Creates IMessageContent with a text
	/// </summary>
	internal class MessageContentSystemText : IMessageContent
    {
        public string Text { get; }

        public MessageContentSystemText(string text)
        {
            this.Text = text;
        }

        public string GetDescription()
        {
            return Text;
        }
    }
}
