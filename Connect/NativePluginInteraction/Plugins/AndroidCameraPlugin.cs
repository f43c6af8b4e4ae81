using Connect.DependencyInjection;
using Connect.Logging;
using Connect.NativePluginInteraction.Internal;
using Connect.NativePluginInteraction.Messages;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;

namespace Connect.NativePluginInteraction.Plugins
{
    [AndroidClass]
    public class AndroidCameraPlugin : AndroidPluginBase
    {
        protected override string JavaClassName => "ecom.connect.plugins.CameraPlugin";

        public AndroidCameraPlugin()
        {
            Initialize();
        }

        public IObservable<Photo> TakePhoto()
        {
            // We don't use the return value of "dispatchTakeImageIntent", as this indicates whether activity is available on the device to take the photo, not whether the photo has been taken.
            ExecuteMethod("dispatchTakeImageIntent");
            // Messages without a photo are skipped, and First completes after the first photo, so
            // later results never reach this subscriber.
            return Listen().Select(x => x.Photo).WhereNotNull().First();
        }

        public IObservable<Video> TakeVideo()
        {
            // We don't use the return value of "dispatchTakeVideoIntent", as this indicates whether activity is available on the device to take the video nopt whether the video has been taken.
            ExecuteMethod("dispatchTakeVideoIntent");
            // Works like TakePhoto: non-video messages are ignored and only the first video is
            // delivered before completion.
            return Listen().Select(x => x.Video).WhereNotNull().First();
        }
    }
}
