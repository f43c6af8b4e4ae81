/*
 * Tutorial view model that pairs a video player for the given URL with a power-off command. The
 * power-off command comes from the notebook view stack, built from InactiveNotebookBuilder.Build.
 * Together with InactiveNotebook's builder, this moves the notebook between its inactive and
 * tutorial views.
 */
using Connect.GUISupport;
using Connect.Utilities;
using UniRx;
using Zenject;

namespace Connect.Notebook.ViewModels
{
  public class NotebookTutorial : ViewModel
  {
    public VideoPlayer VideoPlayer { get; }
    public ReactiveCommand PowerOffCommand { get; }

    public NotebookTutorial(VideoPlayer videoPlayer, ReactiveCommand powerOffCommand)
    {
      this.VideoPlayer = videoPlayer;
      this.PowerOffCommand = powerOffCommand;
    }

    internal class Builder
    {
      [Inject] private NotebookViewStack NotebookViewStack;
      [Inject] private VideoPlayer.Builder VideoPlayerBuilder;
      [Inject] private InactiveNotebook.Builder InactiveNotebookBuilder;

      public NotebookTutorial Build(string videoURL)
      {
        var powerOffCommand = NotebookViewStack.CreateLoadCommand(InactiveNotebookBuilder.Build, null);
        // The player is built with the default autoPlay of true.
        return new NotebookTutorial(VideoPlayerBuilder.Build(videoURL), powerOffCommand);
      }
    }
  }
}
