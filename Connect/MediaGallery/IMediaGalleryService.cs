/*
 * Declares the image-picking entry points, each returning an observable stream of chosen image
 * URLs.
 */
using Connect.GUISupport;
using UniRx;

namespace Connect.MediaGallery
{
    public interface IMediaGalleryService
    {
        IObservable<URL> SelectSingleImage(bool cropToSquare=false);

        IObservable<URL> SelectMultipleImages();

        IObservable<URL> SelectNoImages();
    }
}
