/*
 * Plays nothing itself: each PlaySound call only forwards the clip to current subscribers of
 * OnSoundPlayed.
 */
namespace Connect.Audio.Internal
{
  using UnityEngine;
  using UniRx;

  internal class AudioService : IAudioService
  {
    public readonly Subject<AudioClip> OnSoundPlayed = new Subject<AudioClip>();

    public void PlaySound(AudioClip sound) => OnSoundPlayed.OnNext(sound);
  }
}
