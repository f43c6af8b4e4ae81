/*
 * Protobuf contract wrapping the list of gallery albums; the list has no setter and starts empty,
 * so it is never null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Connect.NativePluginInteraction.Messages
{
    /// <summary>All albums of the Android gallery.</summary>
    [ProtoContract(Name = @"AndroidGalleryBuckets")]
    public partial class AndroidGalleryBuckets
    {
        [ProtoMember(1, Name = @"buckets")]
        public List<AndroidGalleryBucket> Buckets { get; } = new List<AndroidGalleryBucket>();
    }
}
