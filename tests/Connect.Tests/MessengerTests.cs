/*
 * Tests how ConversationProperties tracks status while messages are added, read and answered,
 * using stub users and messages. It also checks the conversions between DateTime and Android or
 * Unix timestamps.
 */
using Connect.Common;
using Connect.GUISupport;
using Connect.MessengerNetwork.Helpers;
using Connect.MessengerNetwork.Interfaces;
using Connect.MessengerNetwork.Types.MessageContents;
using Connect.Shared.ProtoMessages.Contacts;
using Connect.Utilities;
using UniRx;
using Xunit;

namespace Connect.Tests;

public class MessengerTests
{
    /// <summary>
    /// A user with only an ID, which also serves as its name. Photo, online status and properties
    /// are null.
    /// </summary>
    sealed class TestUser : IUserInfo
    {
        public TestUser(string id) { NetworkUserID = id; UserName = new ReactiveProperty<string>(id); }
        public string NetworkUserID { get; }
        public IReadOnlyReactiveProperty<string> UserName { get; }
        public ScaledTextureLoader Photo => null;
        public IReadOnlyReactiveProperty<OnlineStatus> OnlineStatus => null;
        public IList<KeyValuePair<string, string>> Properties => null;
    }

    /// <summary>A message of a network that only knows "seen" once the user has read it (as SMS and Facebook).</summary>
    sealed class TestMessage : IMessage
    {
        /// <summary>
        /// Stays null until MarkAsRead sets it.
        /// </summary>
        readonly ReactiveProperty<DateTime?> seen = new ReactiveProperty<DateTime?>();
        public TestMessage(IUserInfo sender, long index, string text) { Sender = sender; ConversationIndex = index; Content = new MessageContentText(text); }
        public long ConversationIndex { get; }
        public IUserInfo Sender { get; }
        public IMessageContent Content { get; }
        /// <summary>
        /// Each read returns a new property holding the current time.
        /// </summary>
        public IReadOnlyReactiveProperty<DateTime?> TimeSent => new ReactiveProperty<DateTime?>(DateTime.UtcNow);
        public IReadOnlyReactiveProperty<DateTime?> TimeReachedServer => null;
        public IReadOnlyReactiveProperty<DateTime?> TimeReachedReceiver => null;
        public IReadOnlyReactiveProperty<DateTime?> TimeSeenByReceiver => seen;
        /// <summary>
        /// The ??= keeps the first read time if the message is marked again.
        /// </summary>
        public void MarkAsRead() => seen.Value ??= DateTime.UtcNow;
    }

    [Fact]
    public void ConversationStatusFollowsReadingAndAnswering()
    {
        var me = new TestUser("me");
        var partner = new TestUser("partner");
        var props = ConversationProperties.Create(me);
        // An empty conversation starts as Responded.
        Assert.Equal(ConversationStatusType.Responded, props.ConversationStatus.Value.StatusType);

        var hello = new TestMessage(partner, 1, "hello");
        var question = new TestMessage(partner, 2, "how are you?");
        props.AddNewMessageCommand.Execute(hello);
        props.AddNewMessageCommand.Execute(question);
        // Two unread messages from the partner give NotRead, with both counted.
        Assert.Equal(ConversationStatusType.NotRead, props.ConversationStatus.Value.StatusType);
        Assert.Equal(2, props.ConversationStatus.Value.NumMessagesUnread);
        Assert.Equal(2, props.ConversationStatus.Value.DisplayCount());
        Assert.Same(question, props.TheirLastMessage.Value);
        Assert.Null(props.MyLastMessage.Value);

        props.MarkAllAsReadCommand.Execute();
        // Once the messages are read but not answered, the status is NotAnswered.
        Assert.Equal(ConversationStatusType.NotAnswered, props.ConversationStatus.Value.StatusType);
        Assert.Equal(0, props.ConversationStatus.Value.NumMessagesUnread);

        var answer = new TestMessage(me, 3, "fine");
        props.AddNewMessageCommand.Execute(answer);
        // Adding one's own message sets Responded. That message's seen time stays unset.
        Assert.Equal(ConversationStatusType.Responded, props.ConversationStatus.Value.StatusType);
        Assert.Same(answer, props.MyLastMessage.Value);
        Assert.Null(answer.TimeSeenByReceiver.Value);

        props.AddNewMessageCommand.Execute(new TestMessage(partner, 4, "ok"));
        props.MarkAllAsReadCommand.Execute();
        // The partner's reply after the answer is read but not answered, so the status is
        // NotResponded, with 1 message since my last response.
        Assert.Equal(ConversationStatusType.NotResponded, props.ConversationStatus.Value.StatusType);
        Assert.Equal(1, props.ConversationStatus.Value.NumMessageSinceMyLastResponse);
    }

    [Fact]
    public void OlderMessagesGoToTheFrontWithoutBecomingTheLast()
    {
        var me = new TestUser("me");
        var partner = new TestUser("partner");
        var props = ConversationProperties.Create(me);
        var latest = new TestMessage(partner, 10, "latest");
        props.AddNewMessageCommand.Execute(latest);

        // Old messages are added at the front and do not replace the latest message.
        props.AddOldMessageCommand.Execute(new TestMessage(partner, 9, "older"));
        props.AddOldMessageCommand.Execute(new TestMessage(me, 8, "oldest"));

        Assert.Equal(new long[] { 8, 9, 10 }, props.Messages.Select(m => m.ConversationIndex));
        Assert.Same(latest, props.TheirLastMessage.Value);
        // My message at index 8 is followed by the partner's 9 and 10, so 2 messages have come
        // since my last response.
        Assert.Equal(2, props.ConversationStatus.Value.NumMessageSinceMyLastResponse);
    }

    [Fact]
    public void AndroidAndUnixTimestampsCountFromTheEpochInUtc()
    {
        var newYear = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // Android timestamps count milliseconds and Unix timestamps count seconds: 1577836800 ×
        // 1000 = 1577836800000.
        Assert.Equal(newYear, DateTimeUtils.FromAndroidTimestamp(1577836800000));
        Assert.Equal(1577836800000, newYear.ToAndroidTimestamp());
        // A local-time value converts to the same timestamp, so conversion goes through UTC.
        Assert.Equal(1577836800000, newYear.ToLocalTime().ToAndroidTimestamp());
        Assert.Equal(newYear, DateTimeUtils.FromUnixTimestamp(1577836800));
        Assert.Equal(1577836800, DateTimeUtils.ToUnixTimestamp(newYear));
    }
}
