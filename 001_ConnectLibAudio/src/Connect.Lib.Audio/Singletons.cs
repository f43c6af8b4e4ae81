namespace Connect.Audio
{
  using Connect.Audio.Internal;
  using Connect.DependencyInjection;

  public static class Singletons
  {
    public static UniRx.IObservable<UnityEngine.AudioClip> OnSoundPlayed { get; } =
      Injector.Resolve<AudioService>().OnSoundPlayed;
  }
}
