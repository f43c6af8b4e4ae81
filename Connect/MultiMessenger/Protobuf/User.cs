/*
 * A protobuf message for a network user: ID, display name, image and thumbnail sources, and a
 * repeated list of properties that starts empty. The field numbers, not the names, identify each
 * field on the wire.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Connect.MultiMessenger.Protobuf
{
    /// <summary>A user of a messenger network, as the native multi-messenger plugin knows it.</summary>
    [ProtoContract(Name = @"User")]
    public partial class User
    {
        [ProtoMember(1, Name = @"userId")]
        public string UserId { get; set; }

        [ProtoMember(2, Name = @"userName")]
        public string UserName { get; set; }

        [ProtoMember(3, Name = @"imageSrc")]
        public string ImageSrc { get; set; }

        [ProtoMember(4, Name = @"imageThumbSrc")]
        public string ImageThumbSrc { get; set; }

        [ProtoMember(5, Name = @"properties")]
        public List<UserProperty> Properties { get; } = new List<UserProperty>();
    }
}
