/*
 * Downloads files over HTTP to disk and reports progress as observables. The nested handler
 * streams response bytes into a "<target>.download" file and renames it over the target only after
 * the response completes without an HTTP error and without cancellation. The public Start wraps
 * that handler so that an allow/deny stream can cancel a transfer and start it again.
 * StartOrResumeMultiple first fetches every size with HEAD requests, then runs one Start per file.
 * It folds each file's bytes into a single progress over the combined size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Connect.Logging;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

namespace Connect.Networking
{
    [Obsolete("Use IFileService instead")]
    public static class FileDownload
    {
        public struct Progress
        {
            public long BytesDownloadedPerSecond;
            public long BytesDownloaded;
            public long BytesTotal;
            public bool IsPaused;

            /// <summary>
            /// Picks one unit from BytesTotal and divides both counts by it with long integer
            /// division. For example, 2,500,000 of 5,000,000 bytes gives "2/4 MB". A speed of
            /// 1,572,864 B/s becomes 100*1572864/1048576 = 150, then 1.5 MB/s, so the speed is
            /// truncated to two decimals.
            /// </summary>
            public override string ToString()
            {
                var sizeName = "B";
                var sizeDiv = 1;

                if (BytesTotal > 1024 * 1024)
                {
                    sizeName = "MB";
                    sizeDiv = 1024 * 1024;
                }
                else if (BytesTotal > 1024)
                {
                    sizeName = "kB";
                    sizeDiv = 1024;
                }

                var bytesDownloaded = (int) (BytesDownloaded/sizeDiv);
                var bytesTotal = (int) (BytesTotal/sizeDiv);

                // With an unknown total (0), or a total that drops below 1 of the chosen unit, the
                // size part is left empty.
                var sizeString = bytesTotal > 0 ? string.Format("{0}/{1} {2}", bytesDownloaded, bytesTotal, sizeName) : "";

                if (IsPaused) return string.Format("{0} (paused)", sizeString);

                var megabytesPerSecond = (int) (100*BytesDownloadedPerSecond/(1024*1024))/100.0;

                return string.Format("{0} ({1} MB/s)", sizeString, megabytesPerSecond);
            }

            /// <summary>
            /// The division is floating point, so a BytesTotal of 0 yields NaN or infinity instead
            /// of throwing.
            /// </summary>
            public float NormalizedProgress => (float) BytesDownloaded/BytesTotal;

            public string FormattedProgress => Mathf.Round(NormalizedProgress*100) + "%";
        }

        /// <summary>
        /// Creating an instance opens the temporary file and sends the GET request at once. Unity
        /// then calls ReceiveContentLength, ReceiveData for each chunk and CompleteContent at the
        /// end, and each call pushes into the progress subject.
        /// </summary>
        private class FileDownloadHandler : DownloadHandlerScript
        {
            /// <summary>
            /// A plain subject keeps no values, so subscribers only see progress that arrives after
            /// they subscribe.
            /// </summary>
            public IObservable<Progress> Progress => _progress;

            private readonly Stream _stream;
            private readonly ICancelable _cancelable;

            private readonly string _url;
            private readonly string _filePath;
            private readonly string _tmpFilePath;

            private long _bytesDownloaded, _bytesPerSecond, _bytesTotal;

            private readonly ISubject<Progress> _progress = new Subject<Progress>();

            private UnityWebRequest _request;

            private Subject<long> _bytesDownloadedPerTick = new Subject<long>();

            public FileDownloadHandler(string url, string filePath, ICancelable cancelable)
            {
                _cancelable = cancelable;
                _url = url;
                _filePath = filePath;
                _tmpFilePath = filePath + ".download";

                // FileMode.Create truncates any leftover temporary file, so every start begins
                // again from byte zero.
                _stream = new FileStream(_tmpFilePath, FileMode.Create, FileAccess.Write, FileShare.None);

                _request = UnityWebRequest.Get(url);
                _request.downloadHandler = this;

                // a network error ends the download without its content; it fails the progress unless the download was canceled
                _request.Send().AsAsyncOperationObservable().LogError(string.Format("FileDownloadHandler {0} {{0}}", url))
                    .Where(_ => _stream.CanWrite && !_cancelable.IsDisposed).Subscribe(_ => Fail(_request.error));

                // Collects chunk sizes in 2-second windows and halves their sum to get an average.
                // For example, 6 MB arriving within one window reports 3 MB/s until the next
                // window closes.
                _bytesDownloadedPerTick.Buffer(TimeSpan.FromSeconds(2)).Select(list => list.Sum()/2).Subscribe(UpdateBytesPerSecond);
            }

            protected override void ReceiveContentLength(int contentLength)
            {
                // The server's Content-Length becomes the total shown by later progress values.
                _bytesTotal = contentLength;

                UpdateProgress();
            }

            protected override bool ReceiveData(byte[] bytes, int numBytes)
            {
                // Cancellation is only noticed when the next chunk arrives. Returning false makes
                // Unity abort the request, and the partial temporary file is removed.
                if (_cancelable.IsDisposed)
                {
                    Log.Verbose("FileDownload canceled: {url}. Deleting {filePath}", _url, _filePath);
                    _stream.Dispose();
                    File.Delete(_tmpFilePath);
                    _bytesDownloadedPerTick.OnCompleted();
                    return false;
                }

                _bytesDownloaded += numBytes;
                _bytesDownloadedPerTick.OnNext(numBytes);
                // Bytes are counted before the write, so a throwing write still leaves them
                // included in the reported progress.
                _stream.Write(bytes, 0, numBytes);

                UpdateProgress();

                return true;
            }

            protected override void CompleteContent()
            {
                // The response code is read before the request is disposed, because it cannot be
                // queried afterwards.
                var responseCode = _request.responseCode;
                _request.Dispose();

                _stream.Dispose();

                // An error status deletes the partial file and errors the progress stream, so the
                // previous target file stays untouched.
                if (responseCode >= 400 && !_cancelable.IsDisposed)
                {
                    File.Delete(_tmpFilePath);
                    Fail(string.Format("HTTP {0}", responseCode));
                    return;
                }

                // A canceled download skips the rename and leaves no new file at the target; an
                // existing target is replaced only on success.
                if (!_cancelable.IsDisposed)
                {
                    if (File.Exists(_filePath)) File.Delete(_filePath);

                    File.Move(_tmpFilePath, _filePath);
                }

                _bytesDownloadedPerTick.OnCompleted();
                _progress.OnCompleted();
            }

            private void Fail(string error)
            {
                // Disposing the stream makes CanWrite false, and that keeps the request-completion
                // subscriber in the constructor from reporting a second failure.
                _stream.Dispose();
                _bytesDownloadedPerTick.OnCompleted();
                _progress.OnError(new Exception(string.Format("FileDownload {0}: {1}", _url, error)));
            }

            private void UpdateProgress()
            {
                _progress.OnNext(new Progress
                {
                    BytesDownloaded = _bytesDownloaded,
                    BytesTotal = _bytesTotal,
                    BytesDownloadedPerSecond = _bytesPerSecond
                });
            }

            private void UpdateBytesPerSecond(long bps) => _bytesPerSecond = bps;
        }

        public static IObservable<long> GetFileSize(string url)
        {
            var req = UnityWebRequest.Head(url);

            // The size comes from a HEAD request's Content-Length header. If that header is
            // missing or not numeric, long.Parse throws and the observable errors.
            return req.Send().AsAsyncOperationObservable().Select(_ => long.Parse(req.GetResponseHeader("Content-Length"))).LogError(string.Format("FileDownload.GetFileSize {0}: {{0}}", url));
        }

        public static IObservable<DateTime> GetLastModifiedTime(string url)
        {
            var req = UnityWebRequest.Head(url);

            // DateTime.Parse reads the Last-Modified header as text, and a missing or unparsable
            // header errors the observable.
            return req.Send().AsAsyncOperationObservable().Select(_ => req.GetResponseHeader("Last-Modified")).Select(DateTime.Parse);
        }

        public struct SingleFileProgress
        {
            public PathPair Paths;
            public bool Finished;
        }

        public static IObservable<Progress> StartOrResumeMultiple(IList<PathPair> srcAndDstPaths, IObserver<SingleFileProgress> fileProgress = null, IReadOnlyReactiveProperty<bool> isDownloadAllowed = null)
        {
            // An empty list completes immediately, without any HEAD request.
            if (!srcAndDstPaths.Any()) return Observable.Empty<Progress>();

            // All HEAD requests run concurrently through Merge. ToArray therefore holds the files
            // in the order their responses arrived, not in list order, and one failed size lookup
            // errors the whole operation.
            return Observable.Merge(srcAndDstPaths.Select(paths => GetFileSize(paths.SourcePath).Select(fileSize => new {paths, fileSize})))
                .ToArray().ContinueWith(files =>
                {
                    long bytesDownloadedBefore = 0;

                    // The total is the sum of the HEAD sizes, so a file whose actual body differs
                    // in size skews the combined fraction.
                    var totalLength = files.Select(f => f.fileSize).Sum();

                    return ObservableUtils.Chain(files, f =>
                    {
                        // Reports a file as started before its download begins, and reports it
                        // again with Finished set once its last progress arrives.
                        fileProgress?.OnNext(new SingleFileProgress {Paths = f.paths});

                        return Start(f.paths.SourcePath, f.paths.DestinationPath, isDownloadAllowed)
                            .Select(progress => new Progress
                            {
                                BytesDownloaded = bytesDownloadedBefore + progress.BytesDownloaded,
                                BytesDownloadedPerSecond = progress.BytesDownloadedPerSecond,
                                BytesTotal = totalLength,
                                IsPaused = progress.IsPaused
                            })
                            .DoOnLast(progress =>
                            {
                                // The last combined value becomes the offset for files started
                                // after this one. For example, with sizes 100 and 300, the second
                                // file's 50 bytes are reported as 150 of 400.
                                bytesDownloadedBefore = progress.BytesDownloaded;

                                fileProgress?.OnNext(new SingleFileProgress {Paths = f.paths, Finished = true});
                            });
                    });
                });
        }

        public struct PathPair
        {
            public string SourcePath, DestinationPath;
        }

        public static IObservable<Progress> Start(string url, string filePath, IReadOnlyReactiveProperty<bool> isDownloadAllowed = null)
        {
            return Observable.Create<Progress>(observer =>
            {
                var disposable = new CompositeDisposable();

                ICancelable cancelable = null;

                var currentProgress = new Progress();

                (isDownloadAllowed ?? Observable.Return(true)).Subscribe(allowed =>
                {
                    if (allowed)
                    {
                        // Each allowed period gets its own cancel token and a brand-new handler,
                        // so a "resume" truncates the temporary file and downloads it again from
                        // the start.
                        cancelable = new BooleanDisposable();
                        cancelable.AddTo(disposable);

                        Start(url, filePath, cancelable).Do(p => currentProgress = p).Subscribe(observer).AddTo(disposable);
                    }
                    else
                    {
                        // Disposing the token makes the running handler abort and delete its
                        // temporary file on its next chunk. The observer then gets the last known
                        // progress flagged as paused.
                        cancelable?.Dispose();

                        cancelable = null;

                        currentProgress.IsPaused = true;

                        observer.OnNext(currentProgress);
                    }
                }).AddTo(disposable);

                // Disposing the subscription disposes every token and inner subscription, which
                // cancels any download in flight.
                return disposable;
            });
        }

        private static IObservable<Progress> Start(string url, string filePath, ICancelable cancelable)
        {
            Log.Verbose("Starting download of {url} to {filePath}", url, filePath);

            var fileDownloadHandler = new FileDownloadHandler(url, filePath, cancelable);

            return fileDownloadHandler.Progress.DoOnCompleted(() => Log.Verbose("Finished download of {url}", url));
        }
    }
}
