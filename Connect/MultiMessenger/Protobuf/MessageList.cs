/*
 * A protobuf message holding a repeated field of messages, which starts as an empty list.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Connect.MultiMessenger.Protobuf
{
    /// <summary>The result of getMessages, oldest first.</summary>
    [ProtoContract(Name = @"MessageList")]
    public partial class MessageList
    {
        [ProtoMember(1, Name = @"message")]
        public List<Message> Message { get; } = new List<Message>();
    }
}
