/*
 * A protobuf message for a conversation: its ID, the IDs of its users as a repeated field that
 * starts empty, and its message count.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Connect.MultiMessenger.Protobuf
{
    /// <summary>A conversation thread of a messenger network.</summary>
    [ProtoContract(Name = @"Conversation")]
    public partial class Conversation
    {
        [ProtoMember(1, Name = @"conversationId")]
        public string ConversationId { get; set; }

        [ProtoMember(2, Name = @"userIds")]
        public List<string> UserIds { get; } = new List<string>();

        [ProtoMember(3, Name = @"messageCount")]
        public int MessageCount { get; set; }
    }
}
