using System;
using UniRx;
using Connect.GUISupport;
using Connect.Utilities.ExtensionMethods.Reactive;

namespace Connect.StickerGallery.ViewModels
{
    public class StickerGallery3d: StackedViewModel
    {

        public ReactiveCommand<StickerManifestation> SendStickerCommand { get; }

        public StickerGallery3d(
            ReactiveCommand<StickerManifestation> sendStickerCommand,
            Action goBackAction
        )
        {
            this.SendStickerCommand = sendStickerCommand;
            GoBackCommand.Subscribe(goBackAction);
        }

        internal class Builder
        {
            public StackedViewModel Build(IObserver<StickerManifestation> observer)
            {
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
                return vm;
            }
        }
    }
}
