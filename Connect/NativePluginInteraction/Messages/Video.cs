using ProtoBuf;

namespace Connect.NativePluginInteraction.Messages
{
    /// <summary>The result of the take-video intent.</summary>
    [ProtoContract(Name = @"Video")]
    public partial class Video
    {
    }
}
