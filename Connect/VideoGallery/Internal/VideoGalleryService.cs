/*
 * Keeps one reactive video list per category and fills them all from one server request. Each list
 * exists up front, so Videos hands out the same instance before and after loading, and it updates
 * in place.
 */
using System.Collections.Generic;
using System.Linq;
using Connect.Actors;
using Connect.Common.Interfaces;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Videos;
using Connect.Utilities;
using Connect.Utilities.Collections;
using UniRx;

namespace Connect.VideoGallery.Internal
{
    internal class VideoGalleryService : IVideoGalleryService, IInitializePostLogin
    {
        private readonly Dictionary<VideoCategory, ReactiveList<VideoInfo>> _videos = EnumUtils.AsArray<VideoCategory>().ToDictionary(cat => cat, (cat) => new ReactiveList<VideoInfo>());

        public IReadOnlyReactiveList<VideoInfo> Videos(VideoCategory category)
        {
            return _videos[category];
        }

        public void Initialize()
        {
            PID.Server("VideoSystem").Request<GetVideoInfosResponse>(new GetVideoInfosRequest()).Subscribe(response =>
            {
                foreach (var folder in response.Folders)
                {
                    // Categories missing from the response keep their earlier contents; a repeated
                    // category is overwritten by its last folder.
                    _videos[folder.Category].Value = folder.Videos.ToArray();
                }
            });
        }
    }
}
