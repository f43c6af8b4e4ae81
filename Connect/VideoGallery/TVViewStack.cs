/*
 * Creates the stack named "TV" and, once Zenject injects the builder, loads the TV view model it
 * builds.
 */
using Connect.GUISupport;
using Zenject;

namespace Connect.VideoGallery
{
    public class TVViewStack : ViewStack
    {
        [Inject] private ViewModels.TV.Builder VideoPlayerBuilder;

        public TVViewStack() : base("TV") { }

        [Inject]
        void Init()
        {
            Load(VideoPlayerBuilder.Build());
        }
    }
}
