/*
 * Runs file downloads one batch at a time. Each DownloadFiles subscription queues a Download that
 * carries its own cancel token and a permission stream. The shared _queue and _downloadActive flag
 * make sure the next batch starts only after the current one ends. Inside a batch, files are
 * fetched one after another into temporary files through a DownloadHandler that streams segments
 * to disk. A per-frame check ends each transfer on completion, cancellation or a reported error.
 * Permission comes from WIFI status combined with the user setting, and a force flag overrides it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine.Networking;
using System;
using System.IO;
using Zenject;
using Connect.Settings;
using Connect.Networking;
using Connect.Utilities.ExtensionMethods.Reactive;

namespace Connect.Files.Internal
{
	/// <summary>
	/// One-shot cancel token. The first Dispose sets IsDisposed and pushes one value into a replay
	/// subject of size one, so subscribers that arrive after cancellation still get the signal.
	/// Later Dispose calls do nothing.
	/// </summary>
	internal class ReactiveCancelable : IDisposable, IObservable<Unit>, ICancelable {
		public void Dispose ()
		{
			if (this.disposed)
				return;

			this.disposed = true;
			this.subject.OnNext(Unit.Default);
		}

		public IDisposable Subscribe(IObserver<Unit> observer) => this.subject.Subscribe(observer);
		public bool IsDisposed => disposed;

		private bool disposed = false;
		private readonly ReplaySubject<Unit> subject = new ReplaySubject<Unit>(1);
	}

	internal class FileDownloader
	{
		/// <summary>
		/// Each subscription queues its own Download, and the subscription handle is the cancel
		/// token, so unsubscribing marks that batch as canceled. Its permission stream is true when
		/// downloading is allowed or forceDownload is set.
		/// </summary>
		public IObservable<DownloadProgress> DownloadFiles (Paths[] paths, bool forceDownload)
		{
			return Observable.Create<DownloadProgress> (observer => {
				var canceled = new ReactiveCancelable();

				_queue.Enqueue(new Download(
					paths,
					observer,
					canceled,
					this.IsDownloadingAllowed.Select(b => b || forceDownload)
				));

				TryStartDownload();

				return canceled;
			});
		}

		public ReactiveProperty<bool> IsDownloadingAllowed { get; } = new ReactiveProperty<bool>();

		private readonly Queue<Download> _queue = new Queue<Download> ();
		private bool _downloadActive = false;

		/// <summary>
		/// Only one Download runs at a time. The call returns at once while one is active or the
		/// queue is empty, and each finished batch calls it again to pull the next.
		/// </summary>
		private void TryStartDownload()
		{
			if (_downloadActive || _queue.Count == 0)
				return;

			_downloadActive = true ;

			// CatchIgnore turns an error into completion, so a failed or canceled batch still
			// clears _downloadActive and the queue keeps moving.
			_queue
				.Dequeue()
				.Start()
				.CatchIgnore()
				.DoOnCompleted(() => {
					_downloadActive = false;
					this.TryStartDownload();
				})
				.Subscribe();
		}

		/// <summary>
		/// Zenject calls this when it injects the object. Downloading is allowed when WIFI is
		/// present or the setting does not require WIFI, and every change is pushed into
		/// IsDownloadingAllowed.
		/// </summary>
		[Inject]
		private void ObserveWIFI (AppSettings appSettings)
		{
			NetworkStatus.HasWIFI
				.CombineLatest(appSettings.DownloadOnlyWithWIFI, (hasWIFI, onlyWIFI) => hasWIFI || !onlyWIFI)
				.Subscribe(this.IsDownloadingAllowed);
		}
	}

	/// <summary>
	/// Streams each received chunk to an observer instead of buffering the whole response, and
	/// stops accepting data once its cancel token is disposed.
	/// </summary>
	internal class DownloadHandler : DownloadHandlerScript
	{
		private readonly IObserver<DataSegment> _observer;
		private readonly ICancelable _cancelable;

		public DownloadHandler (IObserver<DataSegment> observer, ICancelable cancelable)
		{
			_observer = observer;
			_cancelable = cancelable;
		}

		/// <summary>
		/// Returning false makes Unity abort the request, which is how a canceled single download
		/// stops receiving data.
		/// </summary>
		protected override bool ReceiveData (byte[] data, int dataLength)
		{
			if (_cancelable.IsDisposed)
				return false;

			_observer.OnNext(new DataSegment() {
				Data = data,
				DataLength = dataLength
			});

			return true;
		}

		protected override void CompleteContent ()
		{
			_observer.OnCompleted();
		}
	}

	/// <summary>
	/// Only the first DataLength bytes of Data are written out, so the buffer may be longer than
	/// the chunk it carries.
	/// </summary>
	internal struct DataSegment
	{
		public byte[] Data;
		public int DataLength;
	}

	internal partial class Download
	{
		private readonly Paths[] Paths;
		private readonly IObserver<DownloadProgress> ProgressObserver;
		private readonly ReactiveCancelable Canceled;
		private readonly Queue<Paths> OutstandingPaths;
		private readonly Subject<long> OnDataReceived;
		private readonly IObservable<long> BytesDownloaded, BytesTotal, BytesPerSecond;
		private readonly ReactiveProperty<DownloadProgress.ErrorType?> DownloadError;
		private readonly ReactiveProperty<bool> WasStarted;

		/// <summary>
		/// Issues a HEAD request and parses its Content-Length header. If the header is missing or
		/// not a number, long.Parse throws and the stream errors.
		/// </summary>
		private IObservable<long> ContentLength (Paths paths)
		{
			var req = UnityWebRequest.Head(paths.RemoteURL);

			return req
				.Send()
				.AsAsyncOperationObservable()
				.Select(op => req.GetResponseHeader("Content-Length"))
				.Select(long.Parse);
		}

		/// <summary>
		/// A new deferred observable is built on each read. Subscribing dequeues one path,
		/// downloads it, then subscribes to Worker again, so files go strictly in queue order. It
		/// completes once the queue is empty.
		/// </summary>
		private IObservable<Unit> Worker =>
			Observable.Create<Unit>(observer => {
				if (OutstandingPaths.Count == 0)
				{
					observer.OnCompleted();
					return Disposable.Empty;
				}

				var paths = OutstandingPaths.Dequeue();
				return DownloadSingleFile(paths)
					.ContinueWith(Worker)
					.Subscribe(observer);
			});

		private IObservable<Unit> DownloadSingleFile (Paths paths) {
			// FileMode.Create truncates any existing temp file, so a retry starts that file from
			// zero.
			var fileStream = new FileStream(paths.LocalTempPath, FileMode.Create);

			var networkStreamSubject = new Subject<DataSegment>();
			var cancelSingleDownload = new BooleanDisposable();
			
			var downloadHandler = new Internal.DownloadHandler(networkStreamSubject, cancelSingleDownload);

			// Each segment is appended to the temp file and its length is reported through
			// OnDataReceived. The file stream is closed when the subject completes or errors.
			networkStreamSubject
				.DoOnTerminate(() => { fileStream.Dispose(); })
				.Subscribe(segment => {
					fileStream.Write(segment.Data, 0, segment.DataLength);
					OnDataReceived.OnNext(segment.DataLength);
				});
			
			var req = UnityWebRequest.Get(paths.RemoteURL);
			req.downloadHandler = downloadHandler;

			var downloadOp = req.Send().AsAsyncOperationObservable().Subscribe();

			// Polled every frame. The transfer ends when the request is done, the whole batch is
			// canceled, or an error reason is set.
			var hasEnded = Observable
				.EveryUpdate()
				.Select(_ => {
					if (req.isDone) return true;
					if (Canceled.IsDisposed) return true;
					if (DownloadError.Value != null) return true;
					return false;
				});

			return hasEnded
				.FirstTrue()
				.Do(b => {
					cancelSingleDownload.Dispose();
					networkStreamSubject.OnCompleted();
				})
				.ContinueWith(() => {
					// Success returns one unit, and batch cancellation throws
					// DownloadCanceledException. Anything else waits until DownloadError is null
					// and restarts this file from scratch. A request error with no reason set
					// retries at once, because the property emits its current null value on
					// subscription.
					if (req.isDone && !req.isError)
						return Observable.ReturnUnit();
					else if (Canceled.IsDisposed)
						return Observable.Throw<Unit>(new DownloadCanceledException());
					else
						return DownloadError.First(error => error == null).ContinueWith(() => this.DownloadSingleFile(paths));
				})
				.DoOnTerminate(() => { downloadOp.Dispose(); });
		}

		/// <summary>
		/// Copies each temp file over its final path on a background thread, overwriting existing
		/// files, then resumes on the main thread. The temp files stay in place until
		/// RemoveTempFiles runs.
		/// </summary>
		private IObservable<Unit> MoveFilesAsync () =>
			Observable
				.Start(() => {
					foreach (var paths in this.Paths)
					{
						File.Copy(paths.LocalTempPath, paths.LocalFilePath, true);
					}
				})
				.ObserveOnMainThread();
		
		private void RemoveTempFiles ()
		{
			// File.Delete does not throw when a temp file is already gone.
			foreach (var paths in this.Paths)
				File.Delete(paths.LocalTempPath);
		}
		
		private void WasJustStarted () =>
			WasStarted.Value = true;
	}
}
