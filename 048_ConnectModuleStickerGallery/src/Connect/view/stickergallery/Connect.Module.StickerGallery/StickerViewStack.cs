using Connect.GUISupport;

namespace Connect.StickerGallery
{
    public class StickerViewStack: ViewStack
    {
        public StickerViewStack()
            : base("Sticker3d")
        {
        }
    }
}
