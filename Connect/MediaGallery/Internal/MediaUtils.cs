/*
 * Lists image files in a folder, newest first, and derives an album name from a folder path.
 */
using System;
using System.IO;
using System.Linq;

namespace Connect.MediaGallery.Internal
{
    internal class MediaUtils
    {
        public string[] GetPhotosInFolder(string folder)
        {
            var supportedFileExtensions = new[] { ".png", ".jpg", ".bmp", ".tif" };
            // Extensions are compared case-sensitively, so ".JPG" is excluded; only top-level
            // files are scanned.
            return Directory.GetFiles(folder)
                .Where(file => supportedFileExtensions.Contains(Path.GetExtension(file)))
                .OrderByDescending(File.GetLastWriteTime)
                .ToArray();
        }
    
        public string GetAlbumName(string folderPath)
        {
            // Returns the last path segment; a path ending in a separator gives an empty string.
            return Path.GetFileName(folderPath);
        }
    }
}
