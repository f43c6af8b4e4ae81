/*
 * Defines a message that carries an ordered list of chat message IDs as repeated string field 1.
 * Writing, size calculation and parsing all use one shared codec, so the three agree on the wire
 * form. While parsing, each tag 10 entry is appended to the list and every other field is skipped
 * and discarded. Merging either from another instance or from a stream only ever appends. The
 * message's descriptor is taken by position from MessengerNetworkReflection.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages
namespace Connect.Shared.ProtoMessages.MessengerNetwork {

    /// <summary>Request of MarkAsRead (IDs of the messages read)</summary>
    public sealed class MarkAsReadRequest : pb::IMessage<MarkAsReadRequest> {
        /// <summary>
        /// The parser uses this factory to create an empty instance for each parse and then fills
        /// it through MergeFrom(CodedInputStream).
        /// </summary>
        private static readonly pb::MessageParser<MarkAsReadRequest> _parser = new pb::MessageParser<MarkAsReadRequest>(() => new MarkAsReadRequest());
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<MarkAsReadRequest> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
            // Index 0 is the first message type in the MessengerNetwork descriptor, so it stays
            // correct only while this message is declared first there.
            get { return global::Connect.Shared.ProtoMessages.MessengerNetwork.MessengerNetworkReflection.Descriptor.MessageTypes[0]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
            get { return Descriptor; }
        }

        /// <summary>Chat message IDs</summary>
        public const int ChatMessageIdsFieldNumber = 1;
        /// <summary>
        /// The tag 10 is (field number 1 &lt;&lt; 3) | wire type 2, meaning a length-delimited
        /// field. Each string in the list is written with its own tag and length.
        /// </summary>
        private static readonly pb::FieldCodec<string> _repeated_chatMessageIds_codec
            = pb::FieldCodec.ForString(10);
        /// <summary>
        /// Never null, so an empty list is simply serialized as zero bytes. Callers change the
        /// contents through ChatMessageIds, because the field itself cannot be reassigned outside
        /// constructors.
        /// </summary>
        private readonly pbc::RepeatedField<string> chatMessageIds_ = new pbc::RepeatedField<string>();
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public MarkAsReadRequest() {
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public MarkAsReadRequest(MarkAsReadRequest other) : this() {
            // The copy gets its own list, so adding IDs to the clone leaves the source unchanged.
            chatMessageIds_ = other.chatMessageIds_.Clone();
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public MarkAsReadRequest Clone() {
            return new MarkAsReadRequest(this);
        }

        /// <summary>Chat message IDs</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public pbc::RepeatedField<string> ChatMessageIds {
            get { return chatMessageIds_; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
            return Equals(other as MarkAsReadRequest);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(MarkAsReadRequest other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            // List equality compares the elements in order, so [a, b] and [b, a] are not equal.
            if(!chatMessageIds_.Equals(other.chatMessageIds_)) return false;
            return true;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
            // Starting at 1 and XOR-ing in the list hash means two messages that are equal under
            // Equals always produce equal hashes.
            int hash = 1;
            hash ^= chatMessageIds_.GetHashCode();
            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override string ToString() {
            return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
            // An empty list writes nothing at all.
            chatMessageIds_.WriteTo(output, _repeated_chatMessageIds_codec);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
            int size = 0;
            // This must match WriteTo byte for byte. For example, a single ID "ab" costs 1 tag
            // byte, 1 length byte and 2 content bytes, giving 4.
            size += chatMessageIds_.CalculateSize(_repeated_chatMessageIds_codec);
            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(MarkAsReadRequest other) {
            if (other == null) {
                return;
            }
            // Appends without replacing or removing duplicates: merging [a, a, b] into [a] leaves
            // [a, a, a, b].
            chatMessageIds_.Add(other.chatMessageIds_);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
            uint tag;
            // ReadTag returns 0 at the end of input, which ends the loop.
            while ((tag = input.ReadTag()) != 0) {
                switch(tag) {
                    default:
                        // Unknown fields are dropped, so they are not preserved when the message
                        // is written again.
                        input.SkipLastField();
                        break;
                    case 10: {
                        // Each occurrence of tag 10 adds one string, so IDs spread across the
                        // stream accumulate in the order they arrive.
                        chatMessageIds_.AddEntriesFrom(input, _repeated_chatMessageIds_codec);
                        break;
                    }
                }
            }
        }
    }
    #endregion
}
#endregion Designer generated code
