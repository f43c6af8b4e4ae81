/*
 * View model for the update download screen. Its Builder starts DownloadUpdate and derives both
 * the status text and a normalized progress bar from that one progress stream. It binds the cancel
 * command to Suspend, which pushes Background into the update stream.
 */
using System;
using Zenject;
using UniRx;
using Connect.AutoUpdater.Internal;
using Connect.GUISupport;
using Connect.GUISupport.FormElements;
using Connect.Utilities;

namespace Connect.AutoUpdater.ViewModels
{
    public class UpdateInProgress : ViewModel
    {
        public IObservable<string> StatusText { get; }
        public FormElementProgressBar ProgressBar { get; }
        public ReactiveCommand CancelCommand { get; }

        public UpdateInProgress(IObservable<string> statusText, FormElementProgressBar progressBar, ReactiveCommand cancelCommand)
        {
            StatusText = statusText;
            ProgressBar = progressBar;
            CancelCommand = cancelCommand;
        }

        internal class Builder
        {
            [Inject] AutoUpdaterService AutoUpdaterService;

            public UpdateInProgress Build()
            {
                // Wrapping the download in a reactive property lets both derived streams share one
                // subscription to it.
                var progress = AutoUpdaterService.DownloadUpdate().ToReactiveProperty();
                
                var statusText = progress.Select(p => $"Downloading Update... {progress}");
                var progressBar = new FormElementProgressBar(progress.Select(p => p.NormalizedProgress).ToReactiveProperty());
                
                return new UpdateInProgress(statusText, progressBar, Command.Create(AutoUpdaterService.Suspend));
            }
        }
    }
}
