/*
 * A protobuf message carrying the success flag of a login attempt.
 */
using ProtoBuf;

namespace Connect.MultiMessenger.Protobuf
{
    /// <summary>The result of tryLogin.</summary>
    [ProtoContract(Name = @"LoginResult")]
    public partial class LoginResult
    {
        [ProtoMember(1, Name = @"success")]
        public bool Success { get; set; }
    }
}
