/*
 * Notebook view stack that loads an inactive-notebook view model as its first view.
 */
using Connect.GUISupport;
using Connect.MediaGallery;
using Connect.Shared.ProtoMessages.Videos;
using Connect.Utilities;
using Zenject;

namespace Connect.Notebook
{
  public class NotebookViewStack : ViewStack
  {
    public NotebookViewStack() : base("Notebook")
    {
    }

    [Inject] private ViewModels.InactiveNotebook.Builder InactiveNotebookBuilder;

    /// <summary>
    /// Zenject runs this after field injection, so the builder is already set.
    /// </summary>
    [Inject]
    private void Init()
    {
      Load(InactiveNotebookBuilder.Build());
    }
  }
}
