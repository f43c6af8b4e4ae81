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
        }
    }
}
