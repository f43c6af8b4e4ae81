/*
 * Defines the 2D sticker gallery view model and the builder that links it to a selection
 * subscriber. The builder's send command forwards the picked sticker and then completes the
 * subscriber. The go-back action completes the subscriber without a value instead. Each gallery is
 * given the same fixed catalogue, whose entries have only 2D art.
 */
using System;
using UniRx;
using Connect.AssetLoader;
using Connect.GUISupport;
using Connect.Utilities.ExtensionMethods.Reactive;

namespace Connect.StickerGallery.ViewModels
{
    public class StickerGallery2d: StackedViewModel
    {

        public ReactiveCommand<StickerManifestation> SendStickerCommand { get; }

        /// <summary>The stickers to choose from (the view shows their art from the asset bundle).</summary>
        public StickerManifestation[] Stickers { get; private set; }

        public StickerGallery2d(
            ReactiveCommand<StickerManifestation> sendStickerCommand,
            Action goBackAction
        )
        {
            this.SendStickerCommand = sendStickerCommand;
            // goBackAction runs on every GoBackCommand execution, including the one made when the
            // service disposes the selection.
            GoBackCommand.Subscribe(goBackAction);
        }

        internal class Builder
        {
            static readonly StickerManifestation[] Catalogue =
            {
                new StickerManifestation(new AssetUri("basic", "Stickers/2D/Smile")),
                new StickerManifestation(new AssetUri("basic", "Stickers/2D/Heart")),
            };

            public StackedViewModel Build(IObserver<StickerManifestation> observer)
            {
                // Declared before construction so the go-back lambda can capture it and reach the
                // built view model when it later runs.
                StickerGallery2d vm = null;
                var sendStickerCommand = new ReactiveCommand<StickerManifestation>();
                sendStickerCommand.Subscribe(sticker =>
                {
                    observer.OnNext(sticker);
                    observer.OnCompleted();
                });
                vm = new StickerGallery2d(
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
