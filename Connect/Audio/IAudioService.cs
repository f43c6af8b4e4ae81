/*
 * Declares the contract for requesting that an audio clip be played.
 */
namespace Connect.Audio
{
  public interface IAudioService
  {
    void PlaySound(UnityEngine.AudioClip sound);
  }
}
