// Plain stand-in of UniRx's Unity bridge (ObservableWWW, WWWErrorException, AsAsyncOperationObservable, EveryApplicationPause, OnceApplicationQuit), written for this project; not UniRx's code.
using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine;

namespace UniRx
{
    /// <summary>Requests start on subscription; the result comes on the frame loop. An error gives OnError(WWWErrorException).</summary>
    public static class ObservableWWW
    {
        public static IObservable<WWW> GetWWW(string url, Dictionary<string, string> headers = null)
        {
            return new UnityBridgeObservables.Www<WWW>(() => new WWW(url, null, headers), w => w);
        }

        public static IObservable<byte[]> GetAndGetBytes(string url, Dictionary<string, string> headers = null)
        {
            return new UnityBridgeObservables.Www<byte[]>(() => new WWW(url, null, headers), w => w.bytes);
        }

        public static IObservable<WWW> PostWWW(string url, byte[] postData, Dictionary<string, string> headers = null)
        {
            return new UnityBridgeObservables.Www<WWW>(() => new WWW(url, postData ?? new byte[0], headers), w => w);
        }
    }

    public class WWWErrorException : Exception
    {
        public WWWErrorException(WWW www, string text) : base(www.error)
        {
            WWW = www;
            RawErrorMessage = www.error;
            Text = text;
            // The status comes from the WWW's own StatusCode, whereas UniRx parses it from the
            // leading number of the error text, e.g. 404 from "404 Not Found".
            StatusCode = (HttpStatusCode)www.StatusCode;
        }

        /// <summary>Unity's error text, e.g. "404 Not Found".</summary>
        public string RawErrorMessage { get; }
        /// <summary>0 when no response came.</summary>
        public HttpStatusCode StatusCode { get; }
        /// <summary>The response body.</summary>
        public string Text { get; }
        public WWW WWW { get; }
    }

    public static partial class Observable
    {
        /// <summary>Emits the operation, then completes, once it is done (on the frame loop).</summary>
        public static IObservable<T> AsAsyncOperationObservable<T>(this T asyncOperation) where T : AsyncOperation
        {
            return new UnityBridgeObservables.Operation<T>(asyncOperation);
        }

        /// <summary>Every Application.SetPaused(bool) from the player stand-in.</summary>
        public static IObservable<bool> EveryApplicationPause()
        {
            return new UnityBridgeObservables.Pause();
        }

        /// <summary>Unit then completion at Application.Quit() (at once if it has happened).</summary>
        public static IObservable<Unit> OnceApplicationQuit()
        {
            return new UnityBridgeObservables.Quit();
        }
    }

    internal static class UnityBridgeObservables
    {
        sealed class Subscription : IDisposable
        {
            readonly Action onDispose;
            public volatile bool Disposed;
            public Subscription(Action onDispose) { this.onDispose = onDispose; }
            public void Dispose() { if (Disposed) return; Disposed = true; if (onDispose != null) onDispose(); }
        }

        internal sealed class Www<T> : IObservable<T>
        {
            readonly Func<WWW> start;
            readonly Func<WWW, T> result;

            public Www(Func<WWW> start, Func<WWW, T> result) { this.start = start; this.result = result; }

            public IDisposable Subscribe(IObserver<T> observer)
            {
                var www = start();
                bool finished = false;
                var subscription = new Subscription(() => { if (!finished) www.Dispose(); });
                www.Completion.ContinueWith(_ => FrameLoop.Post(() =>
                {
                    finished = true;
                    if (subscription.Disposed) return;
                    if (www.error != null) { observer.OnError(new WWWErrorException(www, www.text)); return; }
                    T value;
                    try { value = result(www); }
                    catch (Exception e) { observer.OnError(e); return; }
                    observer.OnNext(value);
                    observer.OnCompleted();
                }));
                return subscription;
            }
        }

        internal sealed class Operation<T> : IObservable<T> where T : AsyncOperation
        {
            readonly T operation;

            public Operation(T operation) { this.operation = operation; }

            public IDisposable Subscribe(IObserver<T> observer)
            {
                var subscription = new Subscription(null);
                operation.WhenDone(() =>
                {
                    if (subscription.Disposed) return;
                    observer.OnNext(operation);
                    observer.OnCompleted();
                });
                return subscription;
            }
        }

        internal sealed class Pause : IObservable<bool>
        {
            public IDisposable Subscribe(IObserver<bool> observer)
            {
                Action<bool> handler = observer.OnNext;
                Application.paused += handler;
                return new Subscription(() => Application.paused -= handler);
            }
        }

        internal sealed class Quit : IObservable<Unit>
        {
            public IDisposable Subscribe(IObserver<Unit> observer)
            {
                Action handler = () => { observer.OnNext(Unit.Default); observer.OnCompleted(); };
                if (Application.hasQuit) { handler(); return new Subscription(null); }
                Application.quitting += handler;
                return new Subscription(() => Application.quitting -= handler);
            }
        }
    }
}
