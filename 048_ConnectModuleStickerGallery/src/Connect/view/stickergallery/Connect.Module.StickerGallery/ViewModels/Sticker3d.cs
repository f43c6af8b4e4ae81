using UniRx;
using Connect.AssetLoader;
using Connect.GUISupport;
using Connect.GUISupport.Widgets;
using Connect.I18N;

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
