/*
 * Protobuf contract for one SMS thread: the partner's phone number and its messages, held in a
 * getter-only list that starts empty.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Connect.NativePluginInteraction.Messages
{
    /// <summary>An SMS thread with one partner.</summary>
    [ProtoContract(Name = @"SmsConversation")]
    public partial class SmsConversation
    {
        [ProtoMember(1, Name = @"partnerPhoneNumber")]
        public string PartnerPhoneNumber { get; set; }

        [ProtoMember(2, Name = @"messages")]
        public List<SmsMessage> Messages { get; } = new List<SmsMessage>();
    }
}
