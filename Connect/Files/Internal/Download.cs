/*
 * Sets up progress reporting for a batch download and starts it. The constructor combines byte
 * counts, speed, total size and an error state into one DownloadProgress stream, which goes to the
 * progress observer until cancellation. Start marks the download as started and waits for the
 * worker to finish. It then moves the files, removes temporary files and completes the observer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Connect.Networking;
using Connect.Utilities.ExtensionMethods.Reactive;

namespace Connect.Files.Internal
{
	internal partial class Download
	{
		public Download (Paths[] paths, IObserver<DownloadProgress> progressObserver, ReactiveCancelable canceled, IObservable<bool> isDownloadingAllowed)
		{
			Paths = paths;
			ProgressObserver = progressObserver;
			Canceled = canceled;
			OutstandingPaths = new Queue<Paths>(paths);
			OnDataReceived = new Subject<long>();
			WasStarted = new ReactiveProperty<bool>(false);

			BytesDownloaded = Observable.Return(0L)
				.Concat(OnDataReceived.Scan((sum, length) => sum + length));

			// The total is requested only once, on the first start, by summing the content length
			// of each path.
			BytesTotal = WasStarted
				.WhereTrue()
				.First()
				.ContinueWith(_ => paths.Select(ContentLength).WhenAll())
				.Select(lengths => lengths.Sum());

			// Bytes received are summed per one-second buffer: chunks of 300 and 700 in the same
			// second report 1000.
			BytesPerSecond = Observable.Return(0L)
				.Concat(OnDataReceived.Buffer(TimeSpan.FromSeconds(1)).Select(lengths => lengths.Sum()));

			DownloadError = WasStarted
				.CombineLatest(isDownloadingAllowed, NetworkStatus.IsServerReachable, (started, allowed, reachable) =>
				{
					if (!started) return DownloadProgress.ErrorType.InQueue;
					if (!allowed) return DownloadProgress.ErrorType.NoWIFI;
					if (!reachable) return DownloadProgress.ErrorType.NoInternet;
					return (DownloadProgress.ErrorType?)null;
				})
				.TakeUntil(Canceled)
				.ToReactiveProperty();

			Observable.Return(0L).Concat(BytesTotal)
				.CombineLatest(BytesDownloaded, BytesPerSecond, DownloadError,
					(total, downloaded, perSecond, error) => new DownloadProgress(downloaded, total, perSecond, error))
				.TakeUntil(Canceled)
				.Subscribe(ProgressObserver.OnNext, ProgressObserver.OnError);
		}

		public IObservable<Unit> Start ()
		{
			WasJustStarted();

			return Worker
				.ToArray()
				.ContinueWith(_ => MoveFilesAsync())
				.Do(_ => {
					RemoveTempFiles();
					ProgressObserver.OnCompleted();
				})
				.DoOnError(ProgressObserver.OnError);
		}
	}
}
