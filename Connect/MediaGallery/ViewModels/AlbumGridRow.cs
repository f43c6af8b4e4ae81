/*
 * Holds one row of grid cells; Album pads a short final row with nulls, so Cells may contain null
 * entries.
 */
namespace Connect.MediaGallery.ViewModels
{
    using GUISupport;

    public class AlbumGridRow : ViewModel
    {
        // Properties

        public AlbumGridCell[] Cells { get; }

        // Constructor

        public AlbumGridRow(AlbumGridCell[] cells)
        {
            Cells = cells;
        }
    }
}
