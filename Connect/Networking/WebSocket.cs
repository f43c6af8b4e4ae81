/*
 * Wraps a WebSocketSharp client so that binary frames reach subscribers on the main thread,
 * outgoing messages wait in a queue until the socket is open, and a dropped connection is retried.
 * The constructor wires up the socket's event handlers and a 30-second ping. Connect starts the
 * blocking connect through Observable.Start. Errors and closes both lead to Reconnect, and a flag
 * allows only one pending attempt until Connect clears it again.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Connect.Logging;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;
using WebSocketSharp;
using Log = Connect.Logging.Log;
using LogLevel = Connect.Logging.LogLevel;

namespace Connect.Networking
{
    public class WebSocket
    {
        private readonly WebSocketSharp.WebSocket _socket;
        private readonly string                   _url;
        private readonly string                   _port;

        /// <summary>
        /// Subscribers get frames on the main thread rather than on the thread that raises
        /// OnMessage.
        /// </summary>
        public IObservable<byte[]> Messages => _incomingMessages.ObserveOnMainThread();

        private readonly Subject<byte[]>    _incomingMessages = new Subject<byte[]>();
        /// <summary>
        /// Messages sent before the socket opens wait here; both Send and OnOpen lock this queue.
        /// </summary>
        private readonly Queue<byte[]>      _outgoingMessages = new Queue<byte[]>();
        /// <summary>
        /// Set once on application quit and never reset; after that, errors and incoming frames are
        /// ignored.
        /// </summary>
        private          bool               _stopAllTheThings;
        /// <summary>
        /// True while a reconnect is pending, so an error and the close that follows it schedule
        /// only one attempt.
        /// </summary>
        private          bool               _tryReconnect;

        public WebSocket(string protocol, string url, string port, params Cookie[] cookies)
        {
            _socket = new WebSocketSharp.WebSocket($"{protocol}://{url}:{port}");
            _url    = url;
            _port   = port;

            cookies.ForEach(AddCookie);

            // At Warn, only Warn, Error and Fatal entries reach the Output action below.
            _socket.Log.Level     = WebSocketSharp.LogLevel.Warn;
            _socket.Log.Output = ((data, s) =>
            {
                // "The current output action has been replaced." will occur when sending the close code 1006 on
                // application quit. It should be a purely cosmetic thing, so this check should be sufficient to
                // suppress the log message.
                if (data.Message == "The current output action has been replaced.")
                    return;

                Log.LogInternal(Map(data.Level), "WebSocket: {message}", data.Message, data.Caller, s);
            });

            Observable.OnceApplicationQuit()
                      .Subscribe(f => _stopAllTheThings = true);

            _socket.OnOpen    += (sender, args) =>
            {
                Log.Information("Websocket connection established");

                // Taking the same lock as Send means a concurrent Send either queues behind this
                // drain or, once the queue is empty, sends directly, so the order is kept.
                lock (_outgoingMessages)
                    while (_outgoingMessages.Count > 0)
                        _socket.Send(_outgoingMessages.Dequeue());
            };
            _socket.OnError   += (sender, args) =>
            {
                if (_stopAllTheThings) return;

                Log.Error("Websocket connection had an error: {error}", args.Message);
                // Closes with code 1006 before Reconnect runs, and Reconnect then waits for the
                // Closed state.
                _socket.Close(CloseStatusCode.Abnormal);
                Reconnect();
            };
            _socket.OnClose   += (sender, args) =>
            {
                Log.Information("Websocket connection was closed: {code} {reason} (wasClean={wasClean})", args.Code,
                    args.Reason, args.WasClean);
                Reconnect();
            };
            _socket.OnMessage += (sender, args) =>
            {
                if (_stopAllTheThings) return;

                // Any received frame, text or binary, signals that the network is available.
                NetworkStatus.NetworkAvailabilityTrigger.Execute();

                // Text frames are dropped; only binary payloads are published.
                if (args.IsBinary)
                    _incomingMessages.OnNext(args.RawData);
            };

            // Send a ping to keep connection alive each 30 seconds
            Observable.Interval(TimeSpan.FromSeconds(30))
                      .Where(f => _socket.ReadyState == WebSocketState.Open)
                      .Subscribe(f => _socket.Ping());
        }

        public void Connect()
        {
            // Clearing the flag lets a later failure schedule a new reconnect.
            _tryReconnect = false;
            Observable.Start(_socket.Connect)
                      .Subscribe();
        }

        public void Send(byte[] message)
        {
            // the queue is drained on the thread that opens the connection; what waits there leaves first
            lock (_outgoingMessages)
                if (_socket.ReadyState == WebSocketState.Open && _outgoingMessages.Count == 0)
                    _socket.Send(message);
                else
                    _outgoingMessages.Enqueue(message);
        }

        /// <summary>
        /// Only the name and value are copied; the domain is the constructor's url, the port is
        /// wrapped in quotes, and the path is always the root.
        /// </summary>
        public void AddCookie(Cookie cookie)
        {
            _socket.SetCookie(new WebSocketSharp.Net.Cookie
            {
                Domain = _url,
                Port   = $"\"{_port}\"",
                Path   = "/",
                Name   = cookie.Name,
                Value  = cookie.Value
            });
        }

        // Once the server is reachable again we reconnect after a short while
        private void Reconnect()
        {
            if (_tryReconnect) return;
            _tryReconnect = true;
            Log.Warning("WebSocket connection broken, trying to reconnect in 2 seconds...");

            // After the delay, waits for reachability to report true at a moment when the socket
            // is Closed, then takes that first match and calls Connect. If the socket is not
            // Closed at that point, it waits for a later report.
            Timer.Seconds(2)
                 .Then(u => NetworkStatus.IsServerReachable.WhereTrue())
                 .First(f => _socket.ReadyState == WebSocketState.Closed)
                 .Subscribe(Connect);
        }

        private static LogLevel Map(WebSocketSharp.LogLevel ll)
        {
            switch (ll)
            {
                case WebSocketSharp.LogLevel.Trace: return LogLevel.Verbose;
                case WebSocketSharp.LogLevel.Debug: return LogLevel.Debug;
                case WebSocketSharp.LogLevel.Info: return LogLevel.Information;
                case WebSocketSharp.LogLevel.Warn: return LogLevel.Warning;
                case WebSocketSharp.LogLevel.Error: return LogLevel.Error;
                case WebSocketSharp.LogLevel.Fatal: return LogLevel.Fatal;
                // Any level outside the six mapped ones throws.
                default: throw new ArgumentOutOfRangeException();
            }
        }
    }
}
