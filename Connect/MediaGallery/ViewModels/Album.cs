/*
 * Builds the view model for one album's photo grid, either from a folder on disk or from an
 * Android gallery bucket. The Builder turns the source into a reactive array of Image view models.
 * It wraps each image in an AlbumGridCell that holds the whole cell array and its own index, then
 * slices that array into rows. Rows are recomputed whenever the cell array or NumCellsPerRow
 * changes, so setting the column count on the returned Album re-flows the same cells.
 */
namespace Connect.MediaGallery.ViewModels
{
    using GUISupport;
    using MediaGallery.Internal;
    using NativePluginInteraction.Messages;
    using NativePluginInteraction.Plugins;
    using UniRx;
    using Utilities;
    using Utilities.ExtensionMethods.Reactive;
    using Zenject;

    public class Album : StackedViewModel
    {
        // Properties

        public string Name { get; }
        public IReadOnlyReactiveProperty<AlbumGridRow[]> Rows { get; }
        /// <summary>
        /// Writable column count that feeds Rows; each album gets its own instance, created in
        /// Build with a starting value of 5.
        /// </summary>
        public ReactiveProperty<int> NumCellsPerRow { get; }

        // Constructor

        public Album(
            string name,
            IReadOnlyReactiveProperty<AlbumGridRow[]> rows,
            ReactiveProperty<int> numCellsPerRow)
        {
            Name = name;
            Rows = rows;
            NumCellsPerRow = numCellsPerRow;
        }

        internal class Builder
        {
            // Dependencies

            [Inject] Image.Builder ImageBuilder = default;
            [Inject] AlbumGridCell.Builder AlbumEntryBuilder = default;
            [Inject] MediaUtils MediaUtils = default;
            /// <summary>
            /// Optional injection, so this is null when no binding exists; GetCellsAndroid
            /// dereferences it without a check, so BuildAndroid needs the plugin bound.
            /// </summary>
            [InjectOptional] AndroidGalleryPlugin AndroidGalleryPlugin = default;

            // Public methods

            public Album BuildStandalone(string folderPath)
            {
                return Build(
                    MediaUtils.GetAlbumName(folderPath),
                    GetCellsStandalone(folderPath));
            }

            public Album BuildAndroid(AndroidGalleryBucket bucket)
            {
                return Build(
                    bucket.BucketName,
                    GetCellsAndroid(bucket));
            }

            Album Build(string name, IReadOnlyReactiveProperty<AlbumGridCell[]> cells)
            {
                ReactiveProperty<int> numCellsPerRow = new ReactiveProperty<int>(5);

                return new Album(name, GetRows(numCellsPerRow, cells), numCellsPerRow);
            }

            // Private methods

            IReadOnlyReactiveProperty<AlbumGridCell[]> GetCellsStandalone(string folderPath)
            {
                // The folder is listed once, when this runs, and emitted as one array; each path
                // becomes a URL and then a standalone Image, and the property holds an empty array
                // until a value arrives.
                return MediaUtils
                    .GetPhotosInFolder(folderPath)
                    .YieldObservable()
                    .SelectEach(filePath => filePath.ToURL())
                    .SelectEach(ImageBuilder.BuildStandalone)
                    .Select(GetAlbumEntries)
                    .ToReactiveProperty(new AlbumGridCell[] { });
            }

            IReadOnlyReactiveProperty<AlbumGridCell[]> GetCellsAndroid(AndroidGalleryBucket bucket)
            {
                return AndroidGalleryPlugin
                    .GetImageMediaIdsInBucket(bucket.BucketId)
                    .SelectEach(ImageBuilder.BuildAndroid)
                    .Select(GetAlbumEntries)
                    .ToReactiveProperty(new AlbumGridCell[] { });
            }

            AlbumGridCell[] GetAlbumEntries(System.Collections.Generic.IList<Image> images)
            {
                // Every cell receives the same array it is being written into, plus its own index,
                // so once the loop ends each cell can reach all of its neighbours; LargeImage
                // relies on this to swipe between images.
                AlbumGridCell[] allAlbumEntries = new AlbumGridCell[images.Count];
                for (int i = 0; i < allAlbumEntries.Length; i++)
                {
                    allAlbumEntries[i] = AlbumEntryBuilder.Build(images[i], allAlbumEntries, i);
                }
                return allAlbumEntries;
            }

            IReadOnlyReactiveProperty<AlbumGridRow[]> GetRows(ReactiveProperty<int> numCellsPerRow, IReadOnlyReactiveProperty<AlbumGridCell[]> allCells)
            {
                return numCellsPerRow.CombineLatest(allCells, (numCols, cells) =>
                {
                    // Enough rows to hold every cell; with 12 cells and 5 columns this gives 3
                    // rows.
                    int numRows = cells.Length.CeilDiv(numCols);
                    AlbumGridRow[] rows = new AlbumGridRow[numRows];

                    for (int rowIter = 0; rowIter < numRows; rowIter++)
                    {
                        AlbumGridCell[] rowCells = new AlbumGridCell[numCols];

                        for (int cellIter = 0; cellIter < numCols; cellIter++)
                        {
                            int cellIndex = cellIter + rowIter * numCols;
                            // Short final rows are padded with null: for 12 cells at 5 columns,
                            // row 2 holds indices 10 and 11 and then three nulls, so every row has
                            // exactly numCols entries.
                            rowCells[cellIter] = cellIndex < cells.Length ? cells[cellIndex] : null;
                        }

                        rows[rowIter] = new AlbumGridRow(rowCells);
                    }

                    return rows;
                }).ToReactiveProperty();
            }
        }
    }
}
