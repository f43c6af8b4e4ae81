/*
 * Opens the album gallery and returns the images the user sends, one URL at a time. SelectImages
 * stores the mode flags on the shared controller, closes the Android keyboard when that optional
 * plugin is injected, and loads the album list view. The returned stream is built on the
 * controller's OnImagesSent subject, so only values sent after subscribing arrive. It ends when
 * ScreenSpaceViewStack.WhereNull() emits, for example when a send clears the stack.
 */
using Connect.GUISupport;
using static Connect.MediaGallery.ViewModels.AlbumList;
using Connect.NativePluginInteraction.Plugins;
using Connect.ScreenSpace;
using Connect.Utilities.Assertions;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;
using Zenject;
using Connect.UnityBridge;
using Connect.Utilities;
using UnityEngine;

namespace Connect.MediaGallery.Internal
{
    internal class MediaGalleryService : IMediaGalleryService
    {
        [Inject]
        MediaGalleryController MediaGalleryController;

        [Inject]
        ScreenSpaceViewStack ScreenSpaceViewStack;

        [Inject]
        Builder AlbumListBuilder;

        [InjectOptional]
        AndroidKeyboardPlugin AndroidKeyboardPlugin;

        public IObservable<URL> SelectImages(bool selectMultiple, bool cropToSquare, bool enableSend = true)
        {
            // Cropping to a square only works with single selection, so both flags together fail
            // the assertion.
            Assert.That(!(selectMultiple && cropToSquare));

            MediaGalleryController.SelectMultiple = selectMultiple;
            MediaGalleryController.CropToSquare = cropToSquare;
            MediaGalleryController.EnablePhotoSend = enableSend;

            AndroidKeyboardPlugin?.CloseAndroidKeyboard();
            ScreenSpaceViewStack.Load(AlbumListBuilder.Build());

            // Split turns each URL array into separate URL values, so sending three images yields
            // three emissions.
            return MediaGalleryController
                .OnImagesSent
                .Split()
                .TakeUntil(
                    ScreenSpaceViewStack
                        .WhereNull());
        }
        public IObservable<URL> SelectSingleImage(bool cropToSquare = false) 
            => SelectImages(false, cropToSquare, true);

        public IObservable<URL> SelectMultipleImages()
            => SelectImages(true, false, true);

        /// <summary>
        /// Passes false for enableSend, which sets EnablePhotoSend to false on the controller.
        /// </summary>
        public IObservable<URL> SelectNoImages()
            => SelectImages(false, false, false);
    }
}
