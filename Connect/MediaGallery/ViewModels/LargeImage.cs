/*
 * Full-screen viewer for one image of an album, opened from a grid cell. It shows the image and
 * the number of selected images, and it offers commands to toggle selection, step to a
 * neighbouring cell and send. Swiping builds a new LargeImage for the adjacent index over the same
 * cell array and pushes it onto the screen stack. Submit sends the current selection, or this
 * image alone when nothing is selected.
 */
namespace Connect.MediaGallery.ViewModels
{
    using GUISupport;
    using MediaGallery.Internal;
    using ScreenSpace;
    using System.Linq;
    using Translation;
    using UniRx;
    using Utilities;
    using Utilities.ExtensionMethods.Reactive;
    using Zenject;
    using UnityBridge.Provider;
    using MessengerNetwork;

    public class LargeImage : StackedViewModel
    {
        // Properties

        public Image Image { get; }

        public IReadOnlyReactiveProperty<int> NumberOfSelectedImages { get; }

        public ReactiveCommand ToggleSelectionCommand { get; }

        public ReactiveCommand SwipeRightCommand { get; }

        public ReactiveCommand SwipeLeftCommand { get; }

        public ReactiveCommand SubmitCommand { get; }


        public IReadOnlyReactiveProperty<string> HeaderText { get; } = Translator.tr2(R.CropPictureHeader);

        // Constructor

        public LargeImage(
            Image image,
            IReadOnlyReactiveProperty<int> numberOfSelectedImages,
            ReactiveCommand toggleSelectionCommand,
            ReactiveCommand swipeLeftCommand,
            ReactiveCommand swipeRightCommand,
            ReactiveCommand submitCommand)
        {
            Image = image;
            NumberOfSelectedImages = numberOfSelectedImages;
            ToggleSelectionCommand = toggleSelectionCommand;
            SwipeLeftCommand = swipeLeftCommand;
            SwipeRightCommand = swipeRightCommand;
            SubmitCommand = submitCommand;
        }

        // Builder

        internal class Builder
        {
            // Dependencies
            
            [Inject] MediaGalleryController MediaGalleryController = default;
            [Inject] ScreenSpaceViewStack ScreenSpaceViewStack = default;
            [Inject] IFocusObjectProvider FocusObjectProvider;
            [Inject] MessengerNetwork.IMessengerNetworkService MessengerNetworkService;

            // Public methods

            public LargeImage Build(AlbumGridCell[] allGridCells, int index)
            {
                // index must lie within allGridCells; this array is Album's full cell list, which
                // has no null padding, unlike the rows.
                var image = allGridCells[index].Image;
                var numberOfSelectedImages = GetNumberOfSelectedImages();

                var largeImage = new LargeImage(
                    image: image,
                    numberOfSelectedImages: numberOfSelectedImages,
                    toggleSelectionCommand: Command.Create(
                        MediaGalleryController.SelectMultiple,
                        () => MediaGalleryController.ToggleSelection(image)),
                    
                    swipeLeftCommand: index == allGridCells.Length - 1 ? Command.CreateDisabled() : Command.Create(() => ScreenSpaceViewStack.Load(Build(allGridCells, index + 1))),

                    swipeRightCommand: index == 0 ? Command.CreateDisabled() : Command.Create(() => ScreenSpaceViewStack.Load(Build(allGridCells, index - 1))),

                    submitCommand: Command.Create(MediaGalleryController.EnablePhotoSend, () =>
                    {
                        // DefaultIfEmpty turns an empty selection into a one-item sequence holding
                        // the viewed image, so submit with no selection sends that image on its
                        // own.
                        MediaGalleryController.SendImages(MediaGalleryController.SelectedImages.Value.DefaultIfEmpty(image));
                    })
                );
                // The count property holds a subscription to the controller, and disposing it with
                // the view model ends that subscription when this screen is disposed.
                numberOfSelectedImages.DisposeWith(largeImage);
                return largeImage;
            }

            // Private methods

            private ReactiveProperty<int> GetNumberOfSelectedImages()
            {
                // A new live count of the selected set is created for each LargeImage.
                return MediaGalleryController.SelectedImages.Select(images => images.Count).ToReactiveProperty();
            }
        }
    }
}
