using ProtoBuf;

namespace Connect.NativePluginInteraction.Messages
{
    /// <summary>The state of an SMS sent with sendSms, reported once sent and once delivered.</summary>
    [ProtoContract(Name = @"SmsSendResult")]
    public partial class SmsSendResult
    {
        /// <summary>
        /// Matches the random id SendSMS passed to sendSms; it ties each result to its send.
        /// </summary>
        [ProtoMember(1, Name = @"id")]
        public string Id { get; set; }

        [ProtoMember(2, Name = @"sent")]
        public bool Sent { get; set; }

        /// <summary>
        /// SendSMS completes once a result with this set arrives.
        /// </summary>
        [ProtoMember(3, Name = @"delivered")]
        public bool Delivered { get; set; }
    }
}
