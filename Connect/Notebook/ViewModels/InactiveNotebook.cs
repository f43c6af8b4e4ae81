/*
 * Builds the powered-off notebook view model and wires its commands to services. Powering on waits
 * for the first Notebook video list that contains a video named "Tutorial (full)", takes that
 * video's URL, builds a tutorial view model from it and loads it onto the notebook view stack. A
 * long click opens an image picker and passes the chosen image to NotebookBackground.
 * NotebookBackground's texture property is handed to every built model as its background.
 */
using Connect.GUISupport;
using Connect.MediaGallery;
using Connect.Shared.ProtoMessages.Videos;
using Connect.Startup;
using Connect.Utilities;
using Connect.VideoGallery;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

namespace Connect.Notebook.ViewModels
{
  public class InactiveNotebook : ViewModel
  {
    public ReactiveCommand PowerOnCommand { get; }
    public IReadOnlyReactiveProperty<Texture2D> BackgroundTexture { get; }
    public ReactiveCommand LongClickCommand { get; }

    public InactiveNotebook(ReactiveCommand powerOnCommand, IReadOnlyReactiveProperty<Texture2D> backgroundTexture, ReactiveCommand longClickCommand)
    {
      this.PowerOnCommand = powerOnCommand;
      this.BackgroundTexture = backgroundTexture;
      this.LongClickCommand = longClickCommand;
    }

    internal class Builder
    {
      [Inject] private IVideoGalleryService VideoGalleryService;
      [Inject] private NotebookViewStack NotebookViewStack;
      [Inject] private NotebookTutorial.Builder NotebookTutorialBuilder;
      [Inject] private IMediaGalleryService MediaGalleryService;

      public InactiveNotebook Build()
      {
        var powerOnCommand = Command.CreateSingleUse(() => {
          // First completes after the first matching list, so later video list updates do not load
          // the tutorial again.
          VideoGalleryService.Videos(VideoCategory.Notebook).First(v => v.Any(video => video.Name == "Tutorial (full)"))
            .Select(v => v.First(video => video.Name == "Tutorial (full)").Url)
            .Select(NotebookTutorialBuilder.Build)
            .Subscribe(NotebookViewStack.Load);
        });
        var longClickCommand = Command.Create(() => {
          // Each long click makes its own picker request and subscription.
          MediaGalleryService.SelectSingleImage(false).Subscribe(NotebookBackground.UpdateFromFile);
        });
        return new InactiveNotebook(
            powerOnCommand,
            NotebookBackground.Texture,
            longClickCommand
          );
      }
    }
  }
}
