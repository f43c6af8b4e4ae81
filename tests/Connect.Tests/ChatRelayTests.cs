using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Shared.ProtoMessages.Games;
using Xunit;

namespace Connect.Tests;

/// <summary>The stand-in server's rules for what it relays between users, seen by two users at the protocol level.</summary>
[Collection("ConnectLoopback")]
public class ChatRelayTests
{
    /// <summary>
    /// Builds an unencrypted text message; Peer.Open returns such a payload as it is.
    /// </summary>
    static ChatMessage Chat(Peer from, Peer to, string text) => new()
    {
        Id = Guid.NewGuid().ToUUID(), Sender = from.ID.ToUUID(), Receiver = to.ID.ToUUID(), TimeSent = DateTime.UtcNow,
        Payload = Any.Pack(new ChatMessagePayloadText { Text = text }),
    };

    static void Send(Peer from, Peer to, ChatMessage message) =>
        from.Send(PID.User(to.ID, "ChatSystem"), message, PID.User(from.ID, "ChatSystem"));

    [Fact]
    public void AChatMessageIsRelayedOnceHoweverOftenItIsSentAndEachCopyIsToldItReachedTheServer()
    {
        ActorThread.Run(() =>
        {
            using var server = new ServerUnderTest();
            using var a = new Peer(server);
            using var b = new Peer(server);
            var message = Chat(a, b, "once");
            Send(a, b, message);
            Send(a, b, message); // a client resends what it has no reached-server event for
            Send(a, b, Chat(a, b, "next"));

            // Three events are expected, two for the copies of "once" and one for "next", while b
            // receives only two messages.
            TestEnvironment.RunFramesUntil(() => b.All<ChatMessage>().Count == 2 && a.All<ChatMessageEvent>().Count == 3);
            var events = a.All<ChatMessageEvent>().Where(e => e.MessageId.Equals(message.Id)).ToList();
            Assert.Equal(2, events.Count);
            Assert.All(events, e => Assert.Equal(ChatMessageEventType.ReachedServer, e.EventType));
            // Equal times show the resent copy is answered with the time stored for the first, the
            // same time b sees as TimeReachedServer.
            Assert.Equal(events[0].Time, events[1].Time);
            Assert.Equal(new[] { "once", "next" }, b.All<ChatMessage>().Select(m => ((ChatMessagePayloadText) b.Open(m)).Text));
            Assert.Equal(events[0].Time, b.All<ChatMessage>()[0].TimeReachedServer);
        });
    }

    [Fact]
    public void AnOfflineUsersNamedActorsGetTheirFramesInOrderOnReturnNumberedOnesNoneAndContactsSeeItGoAndCome()
    {
        ActorThread.Run(() =>
        {
            using var server = new ServerUnderTest();
            using var a = new Peer(server);
            using var b = new Peer(server);
            // Adding b as a public contact makes a receive b's online status and b a
            // ReverseContactUpdate.
            a.Send(PID.Server("ContactSystem"), new ContactUpdate { ContactUserId = b.ID.ToUUID(), InCategoryPublic = true });
            a.WaitFor<OnlineStatusUpdate>(u => u.UserId.ToGuid() == b.ID && u.OnlineStatus.IsOnline);
            b.WaitFor<ReverseContactUpdate>();

            b.Disconnect();
            // The offline update carries a last-online time.
            var offline = a.WaitFor<OnlineStatusUpdate>(u => !u.OnlineStatus.IsOnline).OnlineStatus;
            Assert.NotNull(offline.LastOnline);
            a.Send(PID.User(b.ID, "ContactSystem"), new ContactRequest { RequesterUserId = a.ID.ToUUID(), CategoryType = ContactCategoryType.Friends });
            // Sent to a numbered actor ID; it must be absent from what b receives on return.
            a.Send(PID.User(b.ID, "7"), new IsGameAvailableResponse { GameIsAvailable = true });
            a.Send(PID.User(b.ID, "PlaySystem"), new PlayRequest { PlayId = Guid.NewGuid().ToUUID() });
            // The server's console logging the PlayRequest shows the frames before it were handled
            // before b reconnects.
            TestEnvironment.RunFramesUntil(() => server.Console.Contains("PlayRequest from " + a.ID));

            b.Connect();
            Send(a, b, Chat(a, b, "back"));
            b.WaitFor<ChatMessage>();
            // The first ContactSystem entry is the earlier ReverseContactUpdate; the held frames
            // follow in the order sent, then the chat sent after the reconnect.
            Assert.Equal(new[] { "ContactSystem", "ContactSystem", "PlaySystem", "ChatSystem" }, b.Received.Select(r => r.Receiver.Id));
            Assert.IsType<ContactRequest>(Any.Unpack(b.Received[1].Message));
            // Two online updates for b, one before the disconnect and one on return; b, who added
            // no contact, receives none.
            Assert.Equal(2, a.All<OnlineStatusUpdate>().Count(u => u.OnlineStatus.IsOnline));
            Assert.Empty(b.All<OnlineStatusUpdate>());
        });
    }
}
