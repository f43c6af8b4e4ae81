using ProtoBuf;

namespace Connect.NativePluginInteraction.Messages
{
    /// <summary>The result of a microphone recording.</summary>
    [ProtoContract(Name = @"AudioRecording")]
    public partial class AudioRecording
    {
    }
}
