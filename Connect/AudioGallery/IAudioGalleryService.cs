namespace Connect.AudioGallery
{
    /// <summary>The audio counterpart of the media gallery, injected by the letter.</summary>
    public interface IAudioGalleryService
    {
    }
}
