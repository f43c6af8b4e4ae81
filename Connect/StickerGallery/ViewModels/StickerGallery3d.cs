/*
 * Defines the 3D sticker gallery view model and the builder that connects it to a selection
 * subscriber. A sticker sent through the send command reaches the subscriber as its value,
 * followed by completion. Going back instead disables further going back and completes the
 * subscriber with no value. The catalogue pairs each sticker's 2D art with a 3D asset of the same
 * name.
 */
using System;
using UniRx;
using Connect.AssetLoader;
using Connect.GUISupport;
using Connect.Utilities.ExtensionMethods.Reactive;

namespace Connect.StickerGallery.ViewModels
{
    public class StickerGallery3d: StackedViewModel
    {

        public ReactiveCommand<StickerManifestation> SendStickerCommand { get; }

        /// <summary>The stickers to choose from (the view shows their art from the asset bundle).</summary>
        public StickerManifestation[] Stickers { get; private set; }

        public StickerGallery3d(
            ReactiveCommand<StickerManifestation> sendStickerCommand,
            Action goBackAction
        )
        {
            this.SendStickerCommand = sendStickerCommand;
            // Subscribes goBackAction so it runs whenever GoBackCommand executes, including the
            // execution made when the service disposes the selection.
            GoBackCommand.Subscribe(goBackAction);
        }

        internal class Builder
        {
            /// <summary>
            /// One static array is shared by every gallery this builder creates, so all 3D
            /// galleries offer the same stickers.
            /// </summary>
            static readonly StickerManifestation[] Catalogue =
            {
                new StickerManifestation(new AssetUri("basic", "Stickers/2D/Duckling"), new AssetUri("basic", "Stickers/3D/Duckling")),
                new StickerManifestation(new AssetUri("basic", "Stickers/2D/Rose"), new AssetUri("basic", "Stickers/3D/Rose")),
            };

            public StackedViewModel Build(IObserver<StickerManifestation> observer)
            {
                // Starts as null so the go-back lambda can capture the variable; it is assigned
                // before the view model is returned.
                StickerGallery3d vm = null;
                var sendStickerCommand = new ReactiveCommand<StickerManifestation>();
                sendStickerCommand.Subscribe(sticker =>
                {
                    observer.OnNext(sticker);
                    observer.OnCompleted();
                });
                vm = new StickerGallery3d(
                    sendStickerCommand,
                    () =>
                    {
                        // completing ends the selection, whose disposal goes back once more: the stack pops once
                        vm.GoBackEnabled.Value = false;
                        observer.OnCompleted();
                    }
                );
                vm.Stickers = Catalogue;
                return vm;
            }
        }
    }
}
