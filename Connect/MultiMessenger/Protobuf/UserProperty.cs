using ProtoBuf;

namespace Connect.MultiMessenger.Protobuf
{
    /// <summary>A named value shown in a user's profile (e.g. a phone number).</summary>
    [ProtoContract(Name = @"UserProperty")]
    public partial class UserProperty
    {
        /// <summary>
        /// Both strings stay null when absent from the received message.
        /// </summary>
        [ProtoMember(1, Name = @"name")]
        public string Name { get; set; }

        [ProtoMember(2, Name = @"value")]
        public string Value { get; set; }
    }
}
