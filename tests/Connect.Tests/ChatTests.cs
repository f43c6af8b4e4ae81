using Connect.Common;
using Connect.Contacts;
using Connect.Crypto;
using Connect.DependencyInjection;
using Connect.Letter.ViewModels;
using Connect.MessengerNetwork.Connect.MessageContents;
using Connect.MessengerNetwork.Types.MessageContents;
using Connect.GUISupport;
using Connect.Organizer;
using Connect.Organizer.ViewModels;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.StickerGallery.ViewModels;
using Xunit;
using ViewStacks = Connect.Globals.ViewStacks;

namespace Connect.Tests;

/// <summary>The letter of the client in this process and another user, through the stand-in server.</summary>
[Collection("ConnectLoopback")]
public class ChatTests
{
    /// <summary>Adds the peer as a contact and opens its profile: the letter writes to it.</summary>
    static ActiveConversation OpenLetterWith(Peer peer)
    {
        Injector.Resolve<IContactService>().AddContact(NetworkUser.FromConnectUserID(peer.ID), ContactCategoryType.Public);
        TestEnvironment.RunFramesUntil(() => Injector.Resolve<IContactService>().Contacts.Value.Any(c => c.ConnectUserID == peer.ID));
        Injector.Resolve<IOrganizerService>().OpenAndFocusContactProfile(NetworkUser.FromConnectUserID(peer.ID));
        ActiveConversation letter = null;
        // the organizer's view plays the page turn (none within a tab)
        if ((ViewStacks.Organizer.Value as CompositeViewModel)?.ViewModels.OfType<TurnPageAnimation>().Single() is TurnPageAnimation turn)
        {
            turn.LoadNextModelCommand.Execute();
            turn.UnloadPreviousModelCommand.Execute();
        }
        TestEnvironment.RunFramesUntil(() => (letter = ViewStacks.Letter.Value as ActiveConversation)?.ChatPartner.ConnectUserID == peer.ID);
        return letter;
    }

    static byte[] MyAccountKey()
    {
        byte[] key = null;
        Injector.Resolve<ICryptoService>().GetAccountPublicKey().Subscribe(k => key = k);
        TestEnvironment.RunFramesUntil(() => key != null);
        return key;
    }

    static void Write(ActiveConversation letter, string text)
    {
        letter.CurrentlyEnteredText.Value = text;
        letter.SubmitMessageCommand.Execute();
    }

    static void Tell(Peer peer, ChatMessage message, ChatMessageEventType type) => peer.Send(PID.User(ChatClient.UserID, "ChatSystem"),
        new ChatMessageEvent { MessageId = message.Id, EventType = type, Time = DateTime.UtcNow }, PID.User(peer.ID, "ChatSystem"));

    [Fact]
    public void TheLetterWritesToTheContactInFocusEncryptedAndShowsWhenMessagesReachAndAreSeen()
    {
        ChatClient.Run(() =>
        {
            using var peer = new Peer(ChatClient.Server);
            var letter = OpenLetterWith(peer);
            Write(letter, "hello");
            Write(letter, "how are you?");

            TestEnvironment.RunFramesUntil(() => peer.All<ChatMessage>().Count == 2);
            var sent = peer.All<ChatMessage>();
            Assert.Equal(new[] { "hello", "how are you?" }, sent.Select(m => ((ChatMessagePayloadText) peer.Open(m)).Text));
            Assert.All(sent, m => Assert.IsType<ChatMessagePayloadEncrypted>(Any.Unpack(m.Payload)));
            Assert.All(sent, m => Assert.NotNull(m.TimeReachedServer));
            var mine = letter.Messages.TakeLast(2).ToList();
            TestEnvironment.RunFramesUntil(() => mine.All(m => m.TimeReachedServer.Value != null));
            Assert.Null(letter.LastMessageReceivedByThem.Value);

            sent.ForEach(m => Tell(peer, m, ChatMessageEventType.ReachedReceiver));
            TestEnvironment.RunFramesUntil(() => letter.LastMessageReceivedByThem.Value == mine[1]);
            Tell(peer, sent[0], ChatMessageEventType.SeenByReceiver);
            TestEnvironment.RunFramesUntil(() => letter.LastMessageSeenByThem.Value == mine[0]);
            Assert.Null(mine[1].TimeSeenByReceiver.Value);
        });
    }

    [Fact]
    public void ReceivedMessagesShowDecryptedInOrderAndTheSenderLearnsTheyArrivedAndWereRead()
    {
        ChatClient.Run(() =>
        {
            using var peer = new Peer(ChatClient.Server);
            var first = peer.SendChat(ChatClient.UserID, MyAccountKey(), new ChatMessagePayloadText { Text = "one" });
            var second = peer.SendChat(ChatClient.UserID, MyAccountKey(), new ChatMessagePayloadText { Text = "two?" });
            foreach (var message in new[] { first, second })
                peer.WaitFor<ChatMessageEvent>(e => e.MessageId.Equals(message.Id) && e.EventType == ChatMessageEventType.ReachedReceiver);

            var letter = OpenLetterWith(peer);
            TestEnvironment.RunFramesUntil(() => letter.Messages.Count == 2);
            Assert.Equal(new[] { "one", "two?" }, letter.Messages.Select(m => ((MessageContentText) m.Content).Text));
            Assert.All(letter.Messages, m => Assert.False(m.IsSentByMe));
            Assert.Null(letter.LastMessageSeenByMe.Value);

            letter.MarkAllAsReadCommand.Execute();
            foreach (var message in new[] { first, second })
                peer.WaitFor<ChatMessageEvent>(e => e.MessageId.Equals(message.Id) && e.EventType == ChatMessageEventType.SeenByReceiver);
            TestEnvironment.RunFramesUntil(() => letter.LastMessageSeenByMe.Value == letter.Messages.Last());
        });
    }
}
