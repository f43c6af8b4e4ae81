/*
 * Connects the loading screen to the asset download: GetProgressBar turns the download state and
 * progress stream into a progress bar, and StartDownload runs
 * AssetLoaderService.DownloadRelevantAssets and keeps the isDownloading and downloadFailed flags
 * in step with it.
 */
using System;
using Connect.Files;
using Connect.GUISupport.FormElements;
using Connect.Logging;
using UniRx;

namespace Connect.ScreenSpace.ViewModels
{
    public partial class LoadingScreen
    {
        internal partial class Builder
        {
            internal FormElementProgressBar GetProgressBar(ReactiveProperty<bool> isDownloading,
                                                           IObservable<DownloadProgress> downloadProgress)
            {
                return new FormElementProgressBar(GetProgressBarNormalizedValue(isDownloading, downloadProgress));
            }

            /// <summary>Downloads the relevant asset bundles, reporting progress, and clears the check request.</summary>
            void StartDownload(ReactiveProperty<bool> forceDownload,
                               ReactiveProperty<bool> checkForDownloads,
                               ReactiveProperty<bool> isDownloading,
                               ReactiveProperty<bool> downloadFailed,
                               IObserver<DownloadProgress> progress)
            {
                // downloadFailed is reset before starting, so an earlier failure no longer shows
                // while this attempt runs.
                checkForDownloads.Value = false;
                downloadFailed.Value = false;
                isDownloading.Value = true;

                // Only progress values reach the given observer; errors and completion are handled
                // here, so that observer never gets OnError or OnCompleted.
                AssetLoaderService.DownloadRelevantAssets(forceDownload.Value)
                                  .Subscribe(progress.OnNext,
                                             error =>
                                             {
                                                 // On failure both flags change; on completion only
                                                 // isDownloading goes false.
                                                 Log.Error("Downloading the asset bundles failed: {error}", error);
                                                 isDownloading.Value = false;
                                                 downloadFailed.Value = true;
                                             },
                                             () => isDownloading.Value = false);
            }
        }
    }
}
