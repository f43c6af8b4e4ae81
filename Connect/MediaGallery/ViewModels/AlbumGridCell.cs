/*
 * Defines one tappable thumbnail in the album grid, and a builder that wires its click and
 * long-click commands to the gallery controller and the screen view stack.
 */
namespace Connect.MediaGallery.ViewModels
{
    using GUISupport;
    using UniRx;
    using Utilities;
    using Zenject;
    using Utilities.ExtensionMethods.Reactive;
    using MediaGallery.Internal;
    using UnityEngine;
    using ScreenSpace;

    public class AlbumGridCell : ViewModel
    {
        public Image Image { get; }
        public ReactiveCommand ClickCommand { get; }
        public ReactiveCommand LongClickCommand { get; }

        public AlbumGridCell(Image image,
            ReactiveCommand clickCommand,
            ReactiveCommand longClickCommand)
        {
            Image = image;
            ClickCommand = clickCommand;
            LongClickCommand = longClickCommand;
        }

        internal class Builder
        {
            // Dependencies

            [Inject] MediaGalleryController MediaGalleryController = default;
            [Inject] ScreenSpaceViewStack ScreenSpaceViewStack = default;
            [Inject] LargeImage.Builder LargeImageBuilder = default;
            [Inject] CropImage.Builder CropImageBuilder = default;

            // Public methods

            public AlbumGridCell Build(Image image, AlbumGridCell[] allGridCells, int index)
            {
                return new AlbumGridCell(
                    image: image,
                    clickCommand: Command.Create(() =>
                    {
                        // In crop-to-square mode, a click loads the full-sized texture and opens a
                        // CropImage on it; otherwise it opens a LargeImage at this cell's index
                        // over allGridCells, so the viewer can step through the album.
                        IObservable<ViewModel> viewModel = MediaGalleryController.CropToSquare
                            ? image.FullSizedTexture(10000000).Select(CropImageBuilder.Build).Cast<CropImage, ViewModel>(null)
                            : LargeImageBuilder.Build(allGridCells, index).YieldObservable().Cast<LargeImage, ViewModel>(null);

                        // Each view model produced is pushed onto the screen stack as it is
                        // emitted.
                        return viewModel.Do(ScreenSpaceViewStack.Load);
                    }),
                    longClickCommand: Command.Create(
                        MediaGalleryController.SelectMultiple,
                        () => MediaGalleryController.ToggleSelection(image)));

            }
        }
    }
}
