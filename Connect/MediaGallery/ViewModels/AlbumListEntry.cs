/*
 * Describes one album in the album list, with its name, preview, photo count and a command that
 * opens the album's grid. The standalone builder lists the photos in a folder, and the Android
 * builder reads the fields of a gallery bucket. Both pass the Album construction to the screen
 * stack as a lambda.
 */
namespace Connect.MediaGallery.ViewModels
{
    using GUISupport;
    using UniRx;
    using System.Linq;
    using Zenject;
    using NativePluginInteraction.Plugins;
    using NativePluginInteraction.Messages;
    using ScreenSpace;
    using MediaGallery.Internal;

    public class AlbumListEntry : ViewModel
    {
        // Properties

        public string Name { get; }
        public ScaledTextureLoader PreviewImage { get; }
        public int NumPhotosInAlbum { get; }
        public ReactiveCommand SelectCommand { get; }

        // Constructor

        public AlbumListEntry(string name, ScaledTextureLoader previewImage, int numPhotosInAlbum, ReactiveCommand selectCommand)
        {
            Name = name;
            PreviewImage = previewImage;
            NumPhotosInAlbum = numPhotosInAlbum;
            SelectCommand = selectCommand;
        }

        internal class Builder
        {
            // Dependencies

            [Inject] ScreenSpaceViewStack ScreenSpaceViewStack = default;
            [Inject] Album.Builder AlbumBuilder = default;
            [Inject] MediaUtils MediaUtils = default;
            [InjectOptional] AndroidGalleryPlugin AndroidGalleryPlugin = default;

            // Public methods

            public AlbumListEntry BuildStandalone(string folderPath)
            {
                // The folder is listed once here, and the result supplies both the preview and the
                // count; AlbumList drops entries whose count is zero.
                string[] allPhotos = MediaUtils.GetPhotosInFolder(folderPath);

                return new AlbumListEntry(
                    MediaUtils.GetAlbumName(folderPath),
                    GetPreviewImage(allPhotos),
                    allPhotos.Length,
                    ScreenSpaceViewStack.CreateLoadCommand(() => AlbumBuilder.BuildStandalone(folderPath)));
            }

            public AlbumListEntry BuildAndroid(AndroidGalleryBucket bucket)
            {
                return new AlbumListEntry(
                    bucket.BucketName,
                    AndroidGalleryPlugin.GetSquaredTextureFromMediaId(bucket.FirstImageId),
                    bucket.NumImages,
                    ScreenSpaceViewStack.CreateLoadCommand(() => AlbumBuilder.BuildAndroid(bucket)));
            }

            // Private methods

            ScaledTextureLoader GetPreviewImage(string[] allPhotos)
            {
                // The first photo in listing order serves as the preview; an empty folder gets a
                // loader whose observable never emits, so no texture appears and no error is
                // raised.
                return allPhotos.Any()
                    ? TextureUtils.LoadScaledFromURL(allPhotos.First().ToURL())
                    : new ScaledTextureLoader(res => Observable.Never<UnityEngine.Texture2D>());
            }
        }
    }
}
