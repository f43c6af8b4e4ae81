using Connect.Crypto;
using Connect.DependencyInjection;
using Connect.MessengerNetwork;
using Connect.MessengerNetwork.Models;
using Connect.MessengerNetwork.Types.MessageContents;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Xunit;

namespace Connect.Tests;

/// <summary>Chat between the client in this process and another user, through the stand-in server.</summary>
[Collection("ConnectLoopback")]
public class ChatTests
{
    static Conversation ConversationWith(Peer peer) => Injector.Resolve<IMessengerNetworkService>()
        .GetOrCreateConversationWithUser(new Connect.Common.NetworkUser("CONNECT", peer.ID.ToString()));

    static byte[] MyAccountKey()
    {
        byte[] key = null;
        Injector.Resolve<ICryptoService>().GetAccountPublicKey().Subscribe(k => key = k);
        TestEnvironment.RunFramesUntil(() => key != null);
        return key;
    }

    [Fact]
    public void TextMessagesGoBothWaysEncryptedWithTheirReceipts()
    {
        ChatClient.Run(() =>
        {
            using var peer = new Peer(ChatClient.Server);
            var conversation = ConversationWith(peer);
            conversation.CurrentlyEnteredText.Value = "hello";
            conversation.SendTextMessageCommand.Execute();

            var sent = peer.WaitFor<ChatMessage>();
            Assert.Equal("hello", ((ChatMessagePayloadText) peer.Open(sent)).Text);
            Assert.NotNull(sent.TimeReachedServer);
            var mine = conversation.Messages.Single();
            TestEnvironment.RunFramesUntil(() => mine.TimeReachedServer.Value != null);
            Assert.Null(mine.TimeReachedReceiver.Value);

            peer.Send(PID.User(ChatClient.UserID, "ChatSystem"), new ChatMessageEvent { MessageId = sent.Id, EventType = ChatMessageEventType.ReachedReceiver, Time = DateTime.UtcNow });
            TestEnvironment.RunFramesUntil(() => mine.TimeReachedReceiver.Value != null);
            peer.Send(PID.User(ChatClient.UserID, "ChatSystem"), new ChatMessageEvent { MessageId = sent.Id, EventType = ChatMessageEventType.SeenByReceiver, Time = DateTime.UtcNow });
            TestEnvironment.RunFramesUntil(() => mine.TimeSeenByReceiver.Value != null);

            var answer = peer.SendChat(ChatClient.UserID, MyAccountKey(), new ChatMessagePayloadText { Text = "hi there" });
            TestEnvironment.RunFramesUntil(() => conversation.Messages.Count == 2);
            Assert.Equal("hi there", ((MessageContentText) conversation.Messages.Last().Content).Text);
            var received = peer.WaitFor<ChatMessageEvent>(e => e.MessageId.Equals(answer.Id) && e.EventType == ChatMessageEventType.ReachedReceiver);

            conversation.MarkAsReadCommand.Execute();
            peer.WaitFor<ChatMessageEvent>(e => e.MessageId.Equals(answer.Id) && e.EventType == ChatMessageEventType.SeenByReceiver);
        });
    }
}
