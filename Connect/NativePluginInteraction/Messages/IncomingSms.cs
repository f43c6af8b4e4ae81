/*
 * Protobuf contract for an SMS just received: the sender address, the text body and Date, which
 * stays a raw long timestamp.
 */
using ProtoBuf;

namespace Connect.NativePluginInteraction.Messages
{
    /// <summary>An SMS that has just arrived.</summary>
    [ProtoContract(Name = @"IncomingSms")]
    public partial class IncomingSms
    {
        [ProtoMember(1, Name = @"address")]
        public string Address { get; set; }

        [ProtoMember(2, Name = @"body")]
        public string Body { get; set; }

        [ProtoMember(3, Name = @"date")]
        public long Date { get; set; }
    }
}
