using System;
using UniRx;
using Connect.Shared.ProtoMessages.Chat;

namespace Connect.StickerGallery
{
    /// <summary>
    /// Implementations must keep the contract below: one value per call, then completion, even when
    /// the same sticker type is requested again.
    /// </summary>
    public interface IStickerGalleryService
    {
        /// <summary>
        /// This will invoke a sticker gallery screen, wait for the player
        /// to select a sticker, and emit its manifestation.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The Observable will push exactly one
        /// <see cref="StickerManifestation"/> as output and then complete.
        /// </para>
        /// </remarks>
        IObservable<StickerManifestation> SelectSticker(StickerType stickerType);
    }
}
