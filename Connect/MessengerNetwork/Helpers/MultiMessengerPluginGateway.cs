using System;
using Connect.MultiMessenger.Protobuf;
using Connect.NativePluginInteraction.Internal;
using Connect.Utilities;
using UniRx;

namespace Connect.MessengerNetwork.Helpers
{
    /// <summary>
    /// Talks to the native multi-messenger plugin, which logs into other messenger networks (e.g. Facebook)
    /// on the user's behalf; each call names the network of the deriving class.
    /// </summary>
    public abstract class MultiMessengerPluginGateway : AndroidPluginBase
    {
        /// <summary>
        /// All networks share this native class. Each call passes NetworkID first so the plugin
        /// picks the network.
        /// </summary>
        protected override string JavaClassName => "ecom.connect.plugins.multimessenger.MultiMessengerPlugin";

        protected string NetworkID { get; }

        protected MultiMessengerPluginGateway(string networkID)
        {
            NetworkID = networkID;
        }

        /// <summary>
        /// Only the success flag of the login result is passed on.
        /// </summary>
        protected IObservable<bool> TryLogin(string username, string password)
        {
            return CallAsync<LoginResult>("tryLogin", NetworkID, username, password).Select(result => result.Success);
        }

        public IObservable<UserList> GetUsers()
        {
            return CallAsync<UserList>("getUsers", NetworkID);
        }

        public IObservable<ConversationList> GetConversations(int offset, int count)
        {
            return CallAsync<ConversationList>("getConversations", NetworkID, offset, count);
        }

        /// <summary>The last <paramref name="count"/> messages, or those before the given time.</summary>
        public IObservable<MessageList> GetMessages(string conversationId, int count, DateTime? before = null)
        {
            // Without a time, 0 is sent, which requests the latest count messages.
            var beforeUnixTimestamp = before.HasValue ? DateTimeUtils.ToUnixTimestamp(before.Value) : 0L;
            return CallAsync<MessageList>("getMessages", NetworkID, conversationId, count, beforeUnixTimestamp);
        }

        public IObservable<SendMessageResult> SendMessage(string conversationId, string text)
        {
            return CallAsync<SendMessageResult>("sendMessage", NetworkID, conversationId, text);
        }

        public IObservable<Unit> MarkAllAsRead(string conversationId)
        {
            // The non-generic call yields Unit, as no result is parsed.
            return CallAsync("markAllAsRead", NetworkID, conversationId);
        }
    }
}
