/*
 * Exposes per-category video lists that callers observe for changes.
 */
using Connect.Shared.ProtoMessages.Videos;
using Connect.Utilities.Collections;

namespace Connect.VideoGallery
{
    public interface IVideoGalleryService
    {
        IReadOnlyReactiveList<VideoInfo> Videos(VideoCategory category);
    }
}
