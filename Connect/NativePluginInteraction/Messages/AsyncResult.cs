/*
 * Protobuf contract for the outcome of an asynchronous plugin call, keyed by CallId; Exception
 * follows protobuf-net's Specified pattern.
 */
using ProtoBuf;

namespace Connect.NativePluginInteraction.Messages
{
    /// <summary>The result of an asynchronous plugin call (AsyncTaskRunner): the serialized result message, or the exception text.</summary>
    [ProtoContract(Name = @"AsyncResult")]
    public partial class AsyncResult
    {
        [ProtoMember(1, Name = @"callId")]
        public long CallId { get; set; }

        [ProtoMember(2, Name = @"payload")]
        public byte[] Payload { get; set; }

        [ProtoMember(3, Name = @"exception")]
        public string Exception
        {
            // Unset reads as "", never null.
            get { return _Exception ?? ""; }
            set { _Exception = value; }
        }
        private string _Exception;

        public bool ExceptionSpecified
        {
            get { return _Exception != null; }
            // Changes only when the flag flips: true on an unset field stores "", and false clears
            // it.
            set { if (value == (_Exception == null)) _Exception = value ? Exception : null; }
        }
    }
}
