/*
 * Holds the state the TV screen binds to: one writable playing video plus two titled, read-only
 * video lists. The nested builder takes the lists straight from the gallery service, so they
 * change when that service's data arrives.
 */
using Connect.GUISupport;
using Connect.Shared.ProtoMessages.Videos;
using Connect.Utilities.Collections;
using UniRx;
using Zenject;

namespace Connect.VideoGallery.ViewModels
{
    public class TV : ViewModel
    {
        /// <summary>
        /// This is the only writable member, and the builder starts it with no video selected.
        /// </summary>
        public ReactiveProperty<VideoInfo> PlayingVideo { get; }
        public IReadOnlyReactiveProperty<string> TopScrollBarTitle { get; }
        public IReadOnlyReactiveList<VideoInfo> TopVideos { get; }
        public IReadOnlyReactiveProperty<string> BottomScrollBarTitle { get; }
        public IReadOnlyReactiveList<VideoInfo> BottomVideos { get; }

        public TV(ReactiveProperty<VideoInfo> playingVideo, IReadOnlyReactiveProperty<string> topScrollBarTitle, IReadOnlyReactiveList<VideoInfo> topVideos, IReadOnlyReactiveProperty<string> bottomScrollBarTitle, IReadOnlyReactiveList<VideoInfo> bottomVideos)
        {
            PlayingVideo = playingVideo;
            TopScrollBarTitle = topScrollBarTitle;
            TopVideos = topVideos;
            BottomScrollBarTitle = bottomScrollBarTitle;
            BottomVideos = bottomVideos;
        }

        internal class Builder
        {
            [Inject] private IVideoGalleryService VideoGalleryService;

            public TV Build()
            {
                // The top row shows Advertisement videos and the bottom row shows Tutorial videos,
                // each under a fixed title.
                return new TV(
                    new ReactiveProperty<VideoInfo>(),
                    new ReactiveProperty<string>("connect - Special Features"),
                    VideoGalleryService.Videos(VideoCategory.Advertisement),
                    new ReactiveProperty<string>("connect - Tutorials"),
                    VideoGalleryService.Videos(VideoCategory.Tutorial));
            }
        }
    }
}
