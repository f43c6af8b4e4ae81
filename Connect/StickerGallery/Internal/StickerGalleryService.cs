/*
 * Opens a sticker gallery each time SelectSticker is subscribed and turns the player's choice into
 * one observable result. The builder for the requested type wires the subscriber into a new
 * gallery view model, which is then loaded onto the screen-space stack. The gallery's commands
 * push the chosen sticker or complete the subscriber. Disposing the subscription runs the
 * gallery's go-back command.
 */
using System;
using Connect.GUISupport;
using UniRx;
using Connect.ScreenSpace;
using Zenject;
using Connect.Shared.ProtoMessages.Chat;
using Connect.StickerGallery.ViewModels;
using Connect.NativePluginInteraction.Plugins;
using Connect.AssetLoader;
using System.IO;
using Connect.Shared;

namespace Connect.StickerGallery.Internal
{
    class StickerGalleryService: IStickerGalleryService
    {
        [Inject] StickerGallery2d.Builder StickerGallery2dBuilder;
        [Inject] StickerGallery3d.Builder StickerGallery3dBuilder;

        [Inject] ScreenSpaceViewStack ScreenSpaceViewStack;
        [InjectOptional]AndroidKeyboardPlugin AndroidKeyboardPlugin  = null;

        public IObservable<StickerManifestation> SelectSticker(StickerType stickerType)
        {
            return Observable.Create<StickerManifestation>(observer =>
            {
                StackedViewModel vm;
                // Any value other than ST_2D gets the 3D gallery, not only an explicit 3D type.
                if (stickerType != StickerType.ST_2D)
                {
                    vm = StickerGallery3dBuilder.Build(
                        observer
                    );
                }
                else
                {
                    vm = StickerGallery2dBuilder.Build(
                        observer
                    );
                }

                // The plugin is optional and is null where it was not bound, hence the
                // null-conditional call.
                AndroidKeyboardPlugin?.CloseAndroidKeyboard();
                ScreenSpaceViewStack.Load(vm);

                return Disposable.Create(
                    () => vm.GoBackCommand.Execute()
                );
            });
        }
    }
}
