using ProtoBuf;

namespace Connect.MultiMessenger.Protobuf
{
    /// <summary>The confirmation of sendMessage.</summary>
    [ProtoContract(Name = @"SendMessageResult")]
    public partial class SendMessageResult
    {
    }
}
