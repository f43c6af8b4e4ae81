/*
 * Builds a ViewStack named "Camera" and loads into it the camera view model made by the injected
 * builder.
 */
using Zenject;
using UniRx;
using Connect.GUISupport;
using Connect.UnityBridge;
using Connect.MediaGallery;
using Connect.Objects;

namespace Connect.Objects.Camera
{
    public class CameraViewStack : ViewStack
    {
        //Dependencies
        [Inject]
        Camera.ViewModels.Camera.Builder CameraBuilder;
        //Call [Inject] Method here
        [Inject]
        void Init()
        {
            // Zenject sets fields before calling this method, so CameraBuilder is already
            // available here.
            Load(CameraBuilder.Build());
        }

        public CameraViewStack() : base("Camera") {}
    }
}
