/*
 * Holds the asset a 3D sticker view displays and the command it runs when clicked; both are fixed
 * at construction.
 */
using UniRx;
using Connect.AssetLoader;
using Connect.GUISupport;

namespace Connect.StickerGallery.ViewModels
{
    public class Sticker3d: ViewModel
    {
        public readonly AssetUri AssetUri;
        public readonly ReactiveCommand ClickCommand;

        public Sticker3d(
            AssetUri assetUri,
            ReactiveCommand clickCommand)
        {
            this.AssetUri = assetUri;
            this.ClickCommand = clickCommand;
        }
    }
}
