/*
 * Holds the gallery's shared selection state and sends the chosen images. The service sets the
 * mode flags before loading the gallery, and views then add or remove images through the selection
 * set. Each send path ends in SendImageURLs, which publishes the URLs on OnImagesSent, closes
 * every screen-space view and empties the selection.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Connect.GUISupport;
using Connect.Logging;
using Connect.MediaGallery.ViewModels;
using Connect.ScreenSpace;
using Connect.UnityBridge;
using Connect.Utilities;
using Connect.Utilities.Collections;
using Connect.Utilities.ExtensionMethods;
using Zenject;
using UniRx;
using UnityEngine;

namespace Connect.MediaGallery.Internal
{
    internal class MediaGalleryController
    {
        [Inject]
        ScreenSpaceViewStack ScreenSpaceViewStack;

        public Subject<URL[]> OnImagesSent { get; } = new Subject<URL[]>();

        public ReactiveHashSet<Image> SelectedImages { get; } = new ReactiveHashSet<Image>();

        public bool SelectMultiple;

        public bool CropToSquare;

        public bool EnablePhotoSend;

        public void SendImage(Texture2D texture)
        {
            // Writes the texture as a PNG under a random 20-character name in Temp, so repeated
            // sends get separate files.
            var filePath = Storage.PersistentFilePath($"Temp/{Connect.Utilities.Random.String(20)}.png");
            File.WriteAllBytes(filePath, texture.EncodeToPNG());

            SendImageURLs(filePath.ToURL());
        }

        public void SendImages(IEnumerable<Image> imagesToSend)
        {
            // ToArray emits only after every merged FileURL stream completes, so all URLs go out
            // in one call.
            imagesToSend.Select(x => x.FileURL).Merge().ToArray().Subscribe(SendImageURLs);
        }

        public void SendImageURLs(params URL[] urls)
        {
            Log.Verbose("MediaGallery selected images: {x}", urls.Select(x => x.Url).JoinStrings(", "));

            // URLs are published before the view stack is cleared, because the service's returned
            // stream stops once ScreenSpaceViewStack.WhereNull() emits.
            OnImagesSent.OnNext(urls);
            ScreenSpaceViewStack.Clear();
            SelectedImages.Clear();
        }

        public void ToggleSelection(Image image)
        {
            // The image's own IsSelected flag decides the branch, not membership in
            // SelectedImages.
            if (image.IsSelected.Value)
                SelectedImages.Remove(image);
            else
                SelectedImages.Add(image);
        }
    }
}
