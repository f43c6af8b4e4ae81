/*
 * Checks that protobuf messages and the helper conversions around them survive a trip through
 * bytes. Messages are packed into Any, wrapped in RemotingMessage, or converted between Guid and
 * UUID or between DateTime and UnixTime. Each is written with ToByteArray and parsed back with the
 * generated parser. The generated messages compare by value, so Assert.Equal checks every field.
 * The null cases check that absent fields and null conversions come back as null.
 */
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Connect.Shared.ProtoMessages.Crypto;
using Google.Protobuf;
using Xunit;

namespace Connect.Tests;

public class ProtoMessagesTests
{
    [Fact]
    public void AnyPacksAndUnpacksEveryKindOfMessageByItsTypeName()
    {
        // a generated class of the first commit, a recovered one, a nested one, and an Any inside an Any
        var image = new ChatMessagePayloadImage { FileId = Guid.NewGuid().ToUUID(), Width = 3, Height = 4 };
        var text = new ChatMessagePayloadText { Text = "hello?" };
        // A nested generated type, addressed through its Types container.
        var user = new RSAPublicKeyRestoreRequest.Types.User { UserId = Guid.NewGuid().ToUUID(), Version = -1 };

        foreach (IMessage message in new IMessage[] { image, text, user })
        {
            // Packing records the descriptor's full name, which Unpack uses to choose the type to
            // build.
            var packed = Any.Pack(message);
            Assert.Equal(message.Descriptor.FullName, packed.TypeName);
            // Unpacking a copy parsed from bytes shows the type is recovered from the wire data,
            // not from the original instance.
            var unpacked = Any.Unpack(Any.Parser.ParseFrom(packed.ToByteArray()));
            Assert.Equal(message.GetType(), unpacked.GetType());
            Assert.Equal(message, unpacked);
        }

        // ChatSystem encrypts Any.Serialize(payload) and restores it with Any.Deserialize(bytes) as Any
        var payload = Any.Pack(text);
        // Serialize and Deserialize are the byte path used for encrypted payloads; the result must
        // be an equal Any.
        Assert.Equal(payload, Any.Deserialize(Any.Serialize(payload)) as Any);

        // An unknown type name makes the lookup fail with KeyNotFoundException instead of
        // returning an empty message.
        Assert.Throws<KeyNotFoundException>(() => Any.Unpack(new Any { TypeName = "Connect.Shared.ProtoMessages.Nothing" }));

        // enum members callers spell otherwise are aliases: same wire value, printed under the proto name
        Assert.Contains("seen_by_receiver", new ChatMessageEvent { EventType = ChatMessageEventType.ChatMessageSeenByReceiver }.ToString());
        // ToString prints the proto name of the enum member, whatever spelling the caller used.
        Assert.Contains("sticker3d", new ChatMessagePayloadSticker { OBSOLETEStickerType = StickerType.THREE_D }.ToString());
    }

    [Fact]
    public void RemotingMessageRoundTripsThroughBytes()
    {
        var sent = new RemotingMessage
        {
            Sender = PID.User(Guid.NewGuid(), "ChatSystem"),
            Receiver = PID.Server("ContactSystem"),
            Message = Any.Pack(new ChatMessage
            {
                Id = Guid.NewGuid().ToUUID(),
                Payload = Any.Pack(new ChatMessagePayloadText { Text = "hi" }),
                TimeSent = new DateTime(2020, 5, 6, 7, 8, 9, 10, DateTimeKind.Utc),
            }),
        };

        var received = RemotingMessage.Parser.ParseFrom(sent.ToByteArray());

        Assert.Equal(sent, received);
        // PID.User builds an address starting with "user:".
        Assert.StartsWith("user:", received.Sender.Address);
        var chat = Assert.IsType<ChatMessage>(Any.Unpack(received.Message));
        Assert.Equal("hi", Assert.IsType<ChatMessagePayloadText>(Any.Unpack(chat.Payload)).Text);
        // A sender left unset comes back from parsing as null, not as an empty PID.
        Assert.Null(RemotingMessage.Parser.ParseFrom(new RemotingMessage { Receiver = received.Receiver }.ToByteArray()).Sender);
    }

    [Fact]
    public void GuidsAndTimesRoundTrip()
    {
        var guid = Guid.NewGuid();
        Assert.Equal(guid, guid.ToUUID().ToGuid());
        Assert.Equal(guid, UUID.Parser.ParseFrom(guid.ToUUID().ToByteArray()).ToGuid());
        Assert.Equal(guid, guid.ToUUID().ToGuidMaybe());
        // ToGuidMaybe maps a null UUID to null instead of throwing.
        Assert.Null(((UUID) null).ToGuidMaybe());

        var time = new DateTime(2019, 12, 31, 23, 59, 58, 123, DateTimeKind.Utc);
        UnixTime unixTime = time;
        // Milliseconds since the Unix epoch in UTC, keeping the 123 ms part.
        Assert.Equal(1577836798123L, unixTime.Milliseconds);
        Assert.Equal(time, (DateTime) unixTime);
        // Converting back always yields DateTimeKind.Utc.
        Assert.Equal(DateTimeKind.Utc, ((DateTime) unixTime).Kind);
        Assert.Equal(time, (DateTime) UnixTime.Parser.ParseFrom(unixTime.ToByteArray()));
        // A local time converts to the same instant, so the conversion goes through UTC first.
        Assert.Equal(time, (DateTime) (UnixTime) time.ToLocalTime());

        DateTime? none = null;
        // The implicit conversions map null to null in both directions.
        UnixTime noTime = none;
        Assert.Null(noTime);
        DateTime? stillNone = noTime;
        Assert.Null(stillNone);
    }
}
