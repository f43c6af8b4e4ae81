/*
 * A protobuf message holding a repeated field of conversations; the list starts empty and is
 * filled on deserialization.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Connect.MultiMessenger.Protobuf
{
    /// <summary>The result of getConversations, newest first.</summary>
    [ProtoContract(Name = @"ConversationList")]
    public partial class ConversationList
    {
        [ProtoMember(1, Name = @"conversation")]
        public List<Conversation> Conversation { get; } = new List<Conversation>();
    }
}
