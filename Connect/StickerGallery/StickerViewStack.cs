/*
 * A view stack named "Sticker3d" that shows one sticker's 3D asset; clicking the shown sticker
 * runs Clear on this stack.
 */
using Connect.AssetLoader;
using Connect.GUISupport;
using Connect.StickerGallery.ViewModels;
using Connect.Utilities;

namespace Connect.StickerGallery
{
    public class StickerViewStack: ViewStack
    {
        public StickerViewStack()
            : base("Sticker3d")
        {
        }

        /// <summary>Shows the sticker's 3D form; clicking it closes it.</summary>
        public void Push(StickerManifestation manifestation, AssetUri assetUri)
        {
            Load(new Sticker3d(assetUri, Command.Create(Clear)));
        }
    }
}
