/*
 * Protobuf envelope in which native plugin messages reach Unity: one property per message kind,
 * field numbers 1 to 9, and members absent from the stream stay null.
 */
using ProtoBuf;

namespace Connect.NativePluginInteraction.Messages
{
    /// <summary>Envelope of every message the native plugins send to Unity; one field is set.</summary>
    [ProtoContract(Name = @"MessageWrapper")]
    public partial class MessageWrapper
    {
        /// <summary>
        /// Field numbers, not property names, identify each member on the wire, so renumbering one
        /// breaks messages the native side sends.
        /// </summary>
        [ProtoMember(1, Name = @"logMessage")]
        public LogMessage LogMessage { get; set; }

        /// <summary>
        /// Carries results of asynchronous calls; AsyncResult reports a failure as exception text.
        /// </summary>
        [ProtoMember(2, Name = @"asyncResult")]
        public AsyncResult AsyncResult { get; set; }

        [ProtoMember(3, Name = @"incomingSms")]
        public IncomingSms IncomingSms { get; set; }

        [ProtoMember(4, Name = @"smsSendResult")]
        public SmsSendResult SmsSendResult { get; set; }

        [ProtoMember(5, Name = @"keyboardSettings")]
        public KeyboardSettings KeyboardSettings { get; set; }

        [ProtoMember(6, Name = @"keyboardShortcut")]
        public KeyboardShortcut KeyboardShortcut { get; set; }

        [ProtoMember(7, Name = @"keyboardTime")]
        public KeyboardTime KeyboardTime { get; set; }

        [ProtoMember(8, Name = @"photo")]
        public Photo Photo { get; set; }

        [ProtoMember(9, Name = @"video")]
        public Video Video { get; set; }
    }
}
