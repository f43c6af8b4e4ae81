using System;
using UniRx;
using Connect.AssetLoader;
using Connect.GUISupport;
using Connect.GUISupport.Widgets;
using Connect.I18N;
using Connect.Utilities.ExtensionMethods.Reactive;

namespace Connect.StickerGallery.ViewModels
{
    public class StickerGallery2d: StackedViewModel
    {

        public ReactiveCommand<StickerManifestation> SendStickerCommand { get; }

        public StickerGallery2d(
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
