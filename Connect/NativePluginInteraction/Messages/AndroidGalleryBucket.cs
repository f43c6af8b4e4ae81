/*
 * Protobuf contract describing one gallery album: its ID and name, the ID of its first image and
 * how many images it holds.
 */
using ProtoBuf;

namespace Connect.NativePluginInteraction.Messages
{
    /// <summary>An album of the Android gallery.</summary>
    [ProtoContract(Name = @"AndroidGalleryBucket")]
    public partial class AndroidGalleryBucket
    {
        [ProtoMember(1, Name = @"bucketId")]
        public string BucketId { get; set; }

        [ProtoMember(2, Name = @"bucketName")]
        public string BucketName { get; set; }

        /// <summary>
        /// Typed long, unlike the string BucketId.
        /// </summary>
        [ProtoMember(3, Name = @"firstImageId")]
        public long FirstImageId { get; set; }

        [ProtoMember(4, Name = @"numImages")]
        public int NumImages { get; set; }
    }
}
