using ProtoBuf;

namespace Connect.NativePluginInteraction.Messages
{
    /// <summary>Raw pixel data of an image, sized as requested.</summary>
    [ProtoContract(Name = @"AndroidImage")]
    public partial class AndroidImage
    {
        /// <summary>
        /// Null, not empty, when the field is absent.
        /// </summary>
        [ProtoMember(1, Name = @"pixels")]
        public byte[] Pixels { get; set; }
    }
}
