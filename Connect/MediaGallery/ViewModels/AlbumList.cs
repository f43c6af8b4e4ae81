/*
 * Builds the top-level album list and its take-photo command. When the Android gallery plugin is
 * bound, albums come from its buckets. Otherwise the builder walks the Pictures folder and a Files
 * folder under the downloads directory recursively, and turns each folder that is not hidden and
 * holds photos into an entry. Standalone entries are ordered by photo count, largest first. The
 * take-photo command is enabled only when the Android camera plugin is bound.
 */
namespace Connect.MediaGallery.ViewModels
{
    using UniRx;
    using GUISupport;
    using Translation;
    using Utilities.ExtensionMethods.Reactive;
    using System.IO;
    using Zenject;
    using NativePluginInteraction.Plugins;
    using Utilities;
    using UnityEngine;
    using NativePluginInteraction.Messages;
    using System;
    using System.Runtime.InteropServices;
    using MediaGallery.Internal;

    public class AlbumList : StackedViewModel
    {
        // Properties

        public string HeaderLocalizedText => Translator.tr("R.AlbumListHeader");

        public IReadOnlyReactiveProperty<AlbumListEntry[]> Albums { get; }

        public ReactiveCommand TakePhotoCommand { get; }

        // Constructor

        public AlbumList(IReadOnlyReactiveProperty<AlbumListEntry[]> albums, ReactiveCommand takePhotoCommand)
        {
            Albums = albums;
            TakePhotoCommand = takePhotoCommand;
        }

        internal class Builder
        {
            // Dependencies

            [Inject] MediaGalleryController MediaGalleryController = default;
            [Inject] AlbumListEntry.Builder AlbumPreviewBuilder = default;
            [InjectOptional] AndroidGalleryPlugin AndroidGalleryPlugin = default;
            /// <summary>
            /// Both plugins are optional, and whether each one is present selects the Android or
            /// the standalone behaviour below.
            /// </summary>
            [InjectOptional] AndroidCameraPlugin AndroidCameraPlugin = default;

            // Static methods

            [DllImport("shell32.dll")]
            static extern int SHGetKnownFolderPath(
                [MarshalAs(UnmanagedType.LPStruct)]Guid rfid,
                uint dwFlags,
                IntPtr hToken,
                out IntPtr pszPath);

            // Public methods

            public AlbumList Build()
            {
                return new AlbumList(GetAlbums(), GetTakePhotoCommand());
            }

            // Private methods

            IReadOnlyReactiveProperty<AlbumListEntry[]> GetAlbums()
            {
                // The presence of the gallery plugin alone decides the source; when it is bound,
                // no disk scan happens.
                return AndroidGalleryPlugin != null
                    ? GetAlbumsFromAndroid()
                    : GetAlbumsFromStandalone();
            }

            IReadOnlyReactiveProperty<AlbumListEntry[]> GetAlbumsFromAndroid()
            {
                return AndroidGalleryPlugin.GetAndroidGalleryBuckets()
                    .SelectEach(AlbumPreviewBuilder.BuildAndroid)
                    .ToReactiveProperty(new AlbumListEntry[] { });
            }

            IReadOnlyReactiveProperty<AlbumListEntry[]> GetAlbumsFromStandalone()
            {
                string windowsPicturesFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
                // On Windows the downloads folder is requested from the shell by known-folder ID,
                // since Environment.SpecialFolder has no entry for it; on other platforms it is
                // taken as Downloads under the user profile.
                string windowsDownloadFolder = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? GetKnownFolderPath(new Guid("A520A1A4-1780-4FF6-BD18-167343C5AF16")) : Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "Downloads");
                string connectDLFolderPath = $"{windowsDownloadFolder}/belrorel/connect/Files";

                // Both roots are emitted in order, and roots that do not exist are dropped before
                // the recursive walk. Folders whose names start with a dot are skipped, and
                // entries with no photos are removed after they are built. ToArray emits only once
                // the walk completes, so Albums stays empty until the whole scan finishes.
                return windowsPicturesFolder.YieldObservable()
                    .Concat(connectDLFolderPath.YieldObservable())
                    .Where(Directory.Exists)
                    .SelectMany(x => Utilities.FileUtils.GetSubDirectoriesRecursive(x))
                    .Where(x => !Path.GetFileName(x).StartsWith("."))
                    .Select(AlbumPreviewBuilder.BuildStandalone)
                    .Where(x => x.NumPhotosInAlbum > 0)
                    .OrderByDescending(x => x.NumPhotosInAlbum)
                    .ToArray()
                    .ToReactiveProperty(new AlbumListEntry[] { });
            }

            string GetKnownFolderPath(Guid knownFolderId)
            {
                // Starting at Zero lets the finally block tell whether the shell returned memory
                // that must be freed.
                IntPtr pszPath = IntPtr.Zero;
                try
                {
                    int hr = SHGetKnownFolderPath(knownFolderId, 0, IntPtr.Zero, out pszPath);
                    // A non-negative HRESULT means success; a failure code is thrown as the
                    // matching .NET exception, and the finally block still frees any buffer.
                    if (hr >= 0)
                        return Marshal.PtrToStringAuto(pszPath);

                    throw Marshal.GetExceptionForHR(hr);
                }
                finally
                {
                    if (pszPath != IntPtr.Zero)
                        Marshal.FreeCoTaskMem(pszPath);
                }
            }

            ReactiveCommand GetTakePhotoCommand()
            {
                // Without the camera plugin the command is created disabled; otherwise each run
                // takes a photo, ignores unsuccessful results and sends the new file's URL through
                // the controller.
                return AndroidCameraPlugin == null ? Command.CreateDisabled() : Command.Create(() =>
                {
                    AndroidCameraPlugin
                        .TakePhoto()
                        .Where(p => p.Success)
                        .Select(p => p.FilePath.ToURL())
                        .Subscribe(url => MediaGalleryController.SendImageURLs(url));
                });
            }
        }
    }
}
