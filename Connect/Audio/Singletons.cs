/*
 * Exposes the internal audio service's played-clip stream as an observable, resolved once when the
 * class initializes.
 */
namespace Connect.Audio
{
  using Connect.Audio.Internal;
  using Connect.DependencyInjection;

  public static class Singletons
  {
    public static IObservable<UnityEngine.AudioClip> OnSoundPlayed { get; } =
      Injector.Resolve<AudioService>().OnSoundPlayed;
  }
}
