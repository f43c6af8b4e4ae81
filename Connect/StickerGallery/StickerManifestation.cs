/*
 * Pairs a sticker's 2D asset with an optional 3D asset; ThreeDim stays null when the one-argument
 * constructor is used.
 */
using Connect.AssetLoader;

namespace Connect.StickerGallery
{
    public struct StickerManifestation
    {
        public readonly AssetUri TwoDim;
        public readonly AssetUri? ThreeDim;

        public StickerManifestation(AssetUri twoDim)
        {
            TwoDim = twoDim;
            ThreeDim = null;
        }

        public StickerManifestation(AssetUri twoDim, AssetUri threeDim)
        {
            TwoDim = twoDim;
            ThreeDim = threeDim;
        }
    }
}
