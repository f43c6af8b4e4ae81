/*
 * Builds the phone screen shown when the focused contact has no Connect user ID. The nested
 * Builder takes the background texture from PhoneBackground. It also creates a long-click command
 * that asks the media gallery for a single image and passes the result to
 * PhoneBackground.UpdateFromFile.
 */
using System;
using Zenject;
using UniRx;
using Connect.GUISupport;
using Connect.MediaGallery;
using Connect.Startup;
using Connect.Utilities;
using UnityEngine;
using Connect.Contacts;

namespace Connect.Phone.ViewModels
{

    public class InactivePhone : ViewModel
    {
        public IReadOnlyReactiveProperty<Texture2D> BackgroundTexture { get; }

        public ReactiveCommand LongClickCommand { get; }

        public InactivePhone(IReadOnlyReactiveProperty<Texture2D> backgroundTexture,
                           ReactiveCommand longClickCommand)
        {
            BackgroundTexture = backgroundTexture;
            LongClickCommand = longClickCommand;
        }

        internal class Builder
        {
            /// <summary>
            /// Zenject fills this field. The long-click command reads it only when it runs, not
            /// when Build is called.
            /// </summary>
            [Inject] IMediaGalleryService MediaGalleryService;

            public InactivePhone Build()
            {
                var backgroundTexture = PhoneBackground.Texture;

                // Each run of the command starts a new gallery selection and its own subscription
                // to the result.
                var longClickCommand = Command.Create(() =>
                {
                    MediaGalleryService
                        .SelectSingleImage(false)
                        .Subscribe(PhoneBackground.UpdateFromFile);
                });

                return new InactivePhone(backgroundTexture, longClickCommand);
            }
        }
    }
}
