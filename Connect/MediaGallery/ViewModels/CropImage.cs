/*
 * Screen for cropping a picture before it is sent. A grid cell opens it with the full-sized
 * texture when the controller is in crop-to-square mode. Its submit command takes the chosen
 * rectangle, crops the texture to it and sends the result through the gallery controller.
 */
namespace Connect.MediaGallery.ViewModels
{
    using MediaGallery.Internal;
    using GUISupport;
    using UnityEngine;
    using Translation;
    using UniRx;
    using Zenject;
    using Utilities;

    public class CropImage : StackedViewModel
    {
        // Properties

        public Texture2D Texture { get; }
        public ReactiveCommand<Rect> SubmitCommand { get; }
        public IReadOnlyReactiveProperty<string> HeaderText { get; } = Translator.tr2(R.CropPictureHeader);

        // Constructor

        public CropImage(Texture2D texture, ReactiveCommand<Rect> submitCommand)
        {
            Texture = texture;
            SubmitCommand = submitCommand;
        }

        // Builder

        internal class Builder
        {
            // Dependencies

            [Inject] MediaGalleryController MediaGalleryController = default;

            // Public methods

            public CropImage Build(Texture2D texture)
            {
                return new CropImage(texture, Command.Create((Rect cropRect) =>
                {
                    MediaGalleryController.SendImage(texture.Crop(cropRect));
                }));
            }
        }
    }
}
