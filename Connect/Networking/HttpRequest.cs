using System.Collections.Generic;
using System.IO;
using System.Linq;
using Connect.Configuration;
using Connect.Logging;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.Utilities.Types;
using UniRx;

namespace Connect.Networking
{
    public static class HttpRequest
    {
        public struct Response
        {
            /// <summary>
            /// Wraps the fully downloaded bytes, so the whole response is held in memory before
            /// reading.
            /// </summary>
            public Stream Body;
            public Dictionary<string, string> ResponseHeaders;
        }

        /// <summary>
        /// A null payload sends a GET; any other payload, even an empty array, sends a POST with
        /// it.
        /// </summary>
        public static IObservable<Response> Create(string url, byte[] payload = null, Dictionary<string, string> requestHeaders = null)
        {
            // make sure we don't try to call WWW from a different thread, since that is not supported
            return Observable.ReturnUnit()
                .ObserveOnMainThread()
                .ContinueWith(payload == null ? ObservableWWW.GetWWW(url, requestHeaders) : ObservableWWW.PostWWW(url, payload, requestHeaders))
                .Select(www => new Response
                {
                    Body = new MemoryStream(www.bytes), // Would rather use a Stream, but www doesn't support it
                    ResponseHeaders = www.responseHeaders
                });
        }
    }
}
