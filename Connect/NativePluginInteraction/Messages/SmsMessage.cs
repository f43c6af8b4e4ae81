/*
 * Protobuf contract for one stored SMS: its body, two timestamps, a direction flag and a read
 * flag.
 */
using ProtoBuf;

namespace Connect.NativePluginInteraction.Messages
{
    /// <summary>A stored SMS of a thread. Date and DateSent are Android timestamps.</summary>
    [ProtoContract(Name = @"SmsMessage")]
    public partial class SmsMessage
    {
        [ProtoMember(1, Name = @"body")]
        public string Body { get; set; }

        /// <summary>
        /// Both timestamps stay raw longs; nothing here converts them to DateTime.
        /// </summary>
        [ProtoMember(2, Name = @"date")]
        public long Date { get; set; }

        [ProtoMember(3, Name = @"dateSent")]
        public long DateSent { get; set; }

        [ProtoMember(4, Name = @"outgoing")]
        public bool Outgoing { get; set; }

        [ProtoMember(5, Name = @"read")]
        public bool Read { get; set; }
    }
}
