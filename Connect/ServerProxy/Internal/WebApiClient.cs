/*
 * Sends protobuf-encoded requests to the configured server over HTTP and exposes each reply as an
 * observable. Each call first waits until the server is reachable and the client's security level
 * is at least the endpoint's required level. It then posts the body, records any cookie and
 * security level the response sets, and yields the response stream. Cookie and
 * CurrentSecurityLevel are shared by all calls, so a response that raises the level can release
 * calls that are already waiting.
 */
namespace Connect.ServerProxy.Internal
{
    using ProtoBuf;
    using System.Collections.Generic;
    using System.IO;
    using System;
    using System.Net;
    using UniRx;
    using ServerProxy._Generated.DTOs;
    using Networking;
    using Configuration;
    using Utilities.ExtensionMethods.Reactive;
    using System.Linq;
    using Utilities;
    using ServerProxy._Generated.Enums;
    using UnityBridge;
    using Logging;
    using Log = Logging.Log;

    public class WebApiClient
    {
        /// <summary>
        /// Raw Set-Cookie value from the last response that set one. It is sent back as the Cookie
        /// header on every later request; null means no Cookie header is sent.
        /// </summary>
        public ReactiveProperty<string> Cookie { get; } = new ReactiveProperty<string>();

        /// <summary>
        /// Starts at None and changes only when a response carries a SECURITYLEVEL header.
        /// WaitForNetwork compares it against each call's required level.
        /// </summary>
        public ReactiveProperty<SecurityLevel> CurrentSecurityLevel { get; } = new ReactiveProperty<SecurityLevel>(SecurityLevel.None);
        
        /// <summary>
        /// Runs the call for its side effects only and discards the response body.
        /// </summary>
        public IObservable<Unit> CallEndPoint(string endpoint, SecurityLevel requiredSecurityLevel, MemoryStream body = null)
        {
            return CallEndPointInternal(endpoint, requiredSecurityLevel, body).Select(x => Unit.Default);
        }

        /// <summary>
        /// Reads the response body as a protobuf message of type T.
        /// </summary>
        public IObservable<T> CallEndPoint<T>(string endpoint, SecurityLevel requiredSecurityLevel, MemoryStream body = null)
        {
            return CallEndPointInternal(endpoint, requiredSecurityLevel, body).Select(Serializer.Deserialize<T>);
        }

        /// <summary>
        /// nRetry counts the retries already made and sets the back-off delay in HandleError.
        /// </summary>
        private IObservable<Stream> CallEndPointInternal(string requestPath, SecurityLevel securityLevel, MemoryStream body, int nRetry = 0)
        {
            // Cookie and security level are applied before the body is selected, so a reply
            // updates state even when the caller ignores the result. Only WWWErrorException
            // reaches HandleError; other errors are logged and passed on.
            return WaitForNetwork(securityLevel)
                .ContinueWith(x => CreateHttpRequest(requestPath, body))
                .DoOnError(ex => ReportError(requestPath, body, ex))
                .Do(ExtractCookie)
                .Do(UpdateSecurityLevel)
                .Select(response => response.Body)
                .Do(x => NetworkStatus.NetworkAvailabilityTrigger.Execute())
                .Catch<Stream, WWWErrorException>(ex => HandleError(ex, requestPath, securityLevel, body, nRetry));
        }

        private void ReportError(string requestPath, MemoryStream body, Exception ex)
        {
            Log.Debug("Error @ {requestPath}: {ex}", requestPath, ex);
        }

        private IObservable<Unit> WaitForNetwork(SecurityLevel level)
        {
            // Emits one Unit and completes the first time the server is reachable and the level
            // meets the requirement. For example, a Confirmed (2) call keeps waiting while the
            // level is Unconfirmed (1).
            return NetworkStatus.IsServerReachable
                        .And(CurrentSecurityLevel.Select(x => x >= level))
                        .First(x => x)
                        .SelectUnit();
        }

        private IObservable<HttpRequest.Response> CreateHttpRequest(string requestPath, MemoryStream body)
        {
            var url = $"{GlobalConfiguration.Instance.ConnectServer.Protocol}://{GlobalConfiguration.Instance.ConnectServer.URL}:{GlobalConfiguration.Instance.ConnectServer.Port}/{requestPath}";

            var headers = new Dictionary<string, string>()
            {
                { "Content-Type", "application/octet-stream" },
                { "Accept", "application/json" },
                { "DeviceID", Device.Identifier }
            };

            if (Cookie.Value != null)
                headers.Add("Cookie", Cookie.Value);

            // A null body becomes an empty payload.
            var requestBytes = body?.ToArray() ?? new byte[0];

            // One fixed byte is prepended, so the sent array is always one byte longer than the
            // body, and an empty body still sends one byte.
            var requestBytesWithSecurityLevelHeader = new byte[requestBytes.Length + 1];
            requestBytesWithSecurityLevelHeader[0] = 0xff;
            requestBytes.CopyTo(requestBytesWithSecurityLevelHeader, 1);

            return HttpRequest.Create(url, requestBytesWithSecurityLevelHeader, headers);
        }

        private void ExtractCookie(HttpRequest.Response response)
        {
            if (!response.ResponseHeaders.TryGetValue("SET-COOKIE", out var cookie))
                return;

            // A cookie that carries an expiry is treated as a deletion and clears the stored value
            // instead of being stored.
            if (cookie.Contains("expires="))
            {
                Log.Verbose("Cookie expires");
                Cookie.Value = null;
            }
            else
            {
                Log.Verbose("Setting cookie");
                Cookie.Value = cookie;
            }
        }

        private void UpdateSecurityLevel(HttpRequest.Response response)
        {
            if (!response.ResponseHeaders.TryGetValue("SECURITYLEVEL", out var securityLevel))
                return;

            CurrentSecurityLevel.Value = EnumUtils.Parse<SecurityLevel>(securityLevel);

            Log.Verbose("Client SecurityLevel is now {x}", CurrentSecurityLevel.Value);
        }

        private IObservable<Stream> HandleError(WWWErrorException ex, string requestPath, SecurityLevel securityLevel, MemoryStream body, int nRetry)
        {
            Log.Warning("Request failed for {requestPath}: {RawErrorMessage} {text} ({statusCode})", requestPath, ex.RawErrorMessage, ex.Text, ex.StatusCode);
            ex.WWW.Dispose();
            // Retried statuses wait five seconds times the retry count: 5 s, then 10 s, then 15 s.
            // Each retry goes back through CallEndPointInternal, so it waits again for network and
            // security level. Any other status is rethrown to the subscriber.
            switch (ex.StatusCode)
            {
                case HttpStatusCode.NotFound:
                case HttpStatusCode.RequestTimeout:
                case HttpStatusCode.BadGateway:
                case HttpStatusCode.ServiceUnavailable:
                case HttpStatusCode.GatewayTimeout:
                    {
                        var span = TimeSpan.FromSeconds(++nRetry * 5);
                        return Observable.Timer(span).ContinueWith(x => CallEndPointInternal(requestPath, securityLevel, body, nRetry));
                    }
                default:
                    return Observable.Throw<Stream>(ex);
            }
        }
    }

    /// <summary>
    /// Protobuf envelope that pairs an integer type index with an already encoded payload.
    /// </summary>
    [ProtoContract]
    public struct VOWrapper
    {
        [ProtoMember(1)]
        public int TypeIndex;
        [ProtoMember(2)]
        public byte[] Encoded;
    }
}
