/*
 * View model for one photo: a thumbnail loader, a full-size loader, the file URL as an observable,
 * and whether the photo is currently selected. The builder creates standalone images from a file
 * URL and Android images from a media ID. It then ties each image's IsSelected to the controller's
 * selected set.
 */
namespace Connect.MediaGallery.ViewModels
{
    using MediaGallery.Internal;
    using GUISupport;
    using UniRx;
    using Utilities.ExtensionMethods.Reactive;
    using NativePluginInteraction.Plugins;
    using Zenject;

    public class Image : ViewModel
    {
        // Properties

        public ScaledTextureLoader CroppedTexture { get; }
        public ScaledTextureLoader FullSizedTexture { get; }
        public IObservable<URL> FileURL { get; }
        /// <summary>
        /// Read-only to consumers; the builder keeps the writable property and drives it from the
        /// controller's selection.
        /// </summary>
        public IReadOnlyReactiveProperty<bool> IsSelected { get; }
        
        // Constructor

        public Image(ScaledTextureLoader croppedTexture, ScaledTextureLoader fullSizedTexture, IObservable<URL> fileURL, IReadOnlyReactiveProperty<bool> isSelected)
        {
            CroppedTexture = croppedTexture;
            FullSizedTexture = fullSizedTexture;
            FileURL = fileURL;
            IsSelected = isSelected;
        }

        // Builder

        internal class Builder
        {
            // Dependencies
            
            [Inject] MediaGalleryController MediaGalleryController = default;
            [InjectOptional] AndroidGalleryPlugin AndroidGalleryPlugin = default;

            // Methods
            
            public Image BuildStandalone(URL imageURL)
            {
                // Both loaders are built from the same URL, so the standalone thumbnail is a
                // scaled load of the full file rather than a separate square source.
                return Build(
                    TextureUtils.LoadScaledFromURL(imageURL),
                    TextureUtils.LoadScaledFromURL(imageURL),
                    imageURL.YieldObservable());
            }

            public Image BuildAndroid(long imageMediaID)
            {
                // The same URL observable feeds the full-size loader and is stored as FileURL.
                IObservable<URL> imageURL = AndroidGalleryPlugin.GetFileURLFromMediaId(imageMediaID);

                return Build(
                    AndroidGalleryPlugin.GetSquaredTextureFromMediaId(imageMediaID),
                    TextureUtils.LoadScaledFromURL(imageURL),
                    imageURL);
            }

            Image Build(ScaledTextureLoader croppedTexture, ScaledTextureLoader fullSizedTexture, IObservable<URL> fileURL)
            {
                var isSelected = new ReactiveProperty<bool>(false);
                Image image = new Image(croppedTexture, fullSizedTexture, fileURL, isSelected);

                // Each change to the selected set rechecks whether it contains this instance; the
                // subscription is disposed with the image, so it lasts only as long as the view
                // model.
                MediaGalleryController.SelectedImages
                    .Select(images => images.Contains(image))
                    .Subscribe(isSelected)
                    .DisposeWith(image);

                return image;
            }
        }
    }
}
