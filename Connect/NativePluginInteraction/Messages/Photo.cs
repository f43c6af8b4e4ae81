/*
 * Protobuf contract for the take-photo result: a success flag and the path of the photo file.
 */
using ProtoBuf;

namespace Connect.NativePluginInteraction.Messages
{
    /// <summary>The result of the take-photo intent.</summary>
    [ProtoContract(Name = @"Photo")]
    public partial class Photo
    {
        [ProtoMember(1, Name = @"success")]
        public bool Success { get; set; }

        [ProtoMember(2, Name = @"filePath")]
        public string FilePath { get; set; }
    }
}
