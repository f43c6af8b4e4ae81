/*
 * A protobuf message for one chat message: sender ID, timestamp, text body, a repeated list of
 * image attachment sources that starts empty, and an unread flag.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Connect.MultiMessenger.Protobuf
{
    /// <summary>A message of a conversation thread.</summary>
    [ProtoContract(Name = @"Message")]
    public partial class Message
    {
        [ProtoMember(1, Name = @"senderId")]
        public string SenderId { get; set; }

        [ProtoMember(2, Name = @"unixTimestamp")]
        public long UnixTimestamp { get; set; }

        [ProtoMember(3, Name = @"body")]
        public string Body { get; set; }

        [ProtoMember(4, Name = @"imageAttachmentSrc")]
        public List<string> ImageAttachmentSrc { get; } = new List<string>();

        [ProtoMember(5, Name = @"isUnread")]
        public bool IsUnread { get; set; }
    }
}
