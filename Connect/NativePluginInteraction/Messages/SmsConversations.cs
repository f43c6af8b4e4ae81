/*
 * Protobuf contract wrapping a list of SMS threads; the list has no setter and starts empty, so it
 * is never null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Connect.NativePluginInteraction.Messages
{
    /// <summary>SMS threads.</summary>
    [ProtoContract(Name = @"SmsConversations")]
    public partial class SmsConversations
    {
        [ProtoMember(1, Name = @"conversations")]
        public List<SmsConversation> Conversations { get; } = new List<SmsConversation>();
    }
}
