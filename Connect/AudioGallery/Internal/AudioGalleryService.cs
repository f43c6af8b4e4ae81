/*
 * Implements the audio gallery service interface without any members.
 */
namespace Connect.AudioGallery.Internal
{
    internal class AudioGalleryService : IAudioGalleryService
    {
    }
}
