/*
 * Builds a video player view model whose playback flag and button visibility are driven by
 * reactive properties. Loading is allowed when NetworkStatus.HasWIFI holds or the force-load
 * button has been pressed, as combined with Or. Each change in that permission resets the playing
 * flag from it and autoPlay. The play and pause buttons set the flag directly, and one combined
 * subscription decides which buttons are shown.
 */
using Connect.GUISupport;
using Connect.GUISupport.FormElements;
using Connect.Networking;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;
using Zenject;

namespace Connect.Notebook.ViewModels
{
  public class VideoPlayer : ViewModel
  {
    public string VideoURL { get; }
    public IReadOnlyReactiveProperty<bool> IsPlaying { get; }
    public FormElementButton PlayButton { get; }
    public FormElementButton PauseButton { get; }
    public FormElementLabelButton ForceLoadButton { get; }
    public IReadOnlyReactiveProperty<string> LoadingLocalizedText { get; }
    public IReadOnlyReactiveProperty<string> WIFILocalizedText { get; }

    public VideoPlayer(string videoURL,
                       IReadOnlyReactiveProperty<bool> isPlaying,
                       FormElementButton playButton, FormElementButton pauseButton, FormElementLabelButton forceLoadButton,
                       IReadOnlyReactiveProperty<string> loadingLocalizedText, IReadOnlyReactiveProperty<string> wifiLocalizedText)
    {
      this.VideoURL = videoURL;
      this.IsPlaying = isPlaying;
      this.PlayButton = playButton;
      this.PauseButton = pauseButton;
      this.ForceLoadButton = forceLoadButton;
      this.LoadingLocalizedText = loadingLocalizedText;
      this.WIFILocalizedText = wifiLocalizedText;
    }

    internal class Builder
    {
      public VideoPlayer Build(string videoURL, bool autoPlay = true)
      {
        var isPlaying = new ReactiveProperty<bool>(false);
        var playButton = new FormElementButton();
        var pauseButton = new FormElementButton();
        var forceLoadButton = new FormElementLabelButton("Force Loading");
        var loadingLocalizedText = new ReactiveProperty<string>("Loading ...");
        var wifiLocalizedText = new ReactiveProperty<string>("You currently don't use a WIFI connection!");
        // Nothing here resets this, so after one press force loading stays on for this player.
        var forceLoadButtonPressed = new ReactiveProperty<bool>(false);
        var loadingAllowed = forceLoadButtonPressed.Or(NetworkStatus.HasWIFI);

        loadingAllowed.Subscribe(allowed => {
          // Example: with autoPlay false and WIFI present this gives false, so the play button
          // shows; losing WIFI with no forced load also sets it false.
          isPlaying.Value = allowed && autoPlay;
        });

        forceLoadButton.ClickCommand.Subscribe(() => forceLoadButtonPressed.Value = true);
        playButton.ClickCommand.Subscribe(() => isPlaying.Value = true);
        pauseButton.ClickCommand.Subscribe(() => isPlaying.Value = false);

        // CombineLatest emits once both sources have a value, then on every change of either, so
        // visibility follows both the flag and the permission.
        isPlaying.CombineLatest(loadingAllowed, (playing, allowed) => new { playing, allowed }).Subscribe(t => {
          // When loading is not allowed only the force-load button is visible. Otherwise exactly
          // one of play or pause is visible, matching the current flag.
          if (t.allowed == false)
          {
            forceLoadButton.Show();
            playButton.Hide();
            pauseButton.Hide();
          }
          else
          {
            forceLoadButton.Hide();
            if (t.playing)
            {
              playButton.Hide();
              pauseButton.Show();
            }
            else
            {
              playButton.Show();
              pauseButton.Hide();
            }
          }
        });

        return new VideoPlayer(videoURL,
                                isPlaying,
                                playButton, pauseButton, forceLoadButton,
                                loadingLocalizedText, wifiLocalizedText);
      }
    }
  }
}
