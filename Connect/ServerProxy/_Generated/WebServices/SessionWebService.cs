/*
 * Wraps each session endpoint in a method that protobuf-encodes its single argument, if it has
 * one. The method then calls WebApiClient with the route and the minimum security level the call
 * needs. Login needs no level, ActivateSession waits for Unconfirmed, and the other three wait for
 * Confirmed, so those stay pending until the client reaches that level. Each method logs the route
 * before and after the call.
 */
namespace Connect.ServerProxy._Generated.WebServices
{
    using Internal;
    using System.IO;
    using System;
    using UniRx;
    using ProtoBuf;
    using ServerProxy._Generated.DTOs;
    using ServerProxy._Generated.Enums;
    using Logging;
    
    public class SessionWebService
    {
        private readonly WebApiClient _webApiClient;
        
        /// <summary>
        /// Instances are built inside this assembly around a shared client, and every service sees
        /// that client's cookie and security level.
        /// </summary>
        internal SessionWebService(WebApiClient webApiClient)
        {
            _webApiClient = webApiClient;
        }

        public IObservable<System.Boolean> Login(System.Guid sessionID)
        {
            var bodyStream = new MemoryStream();
            // The Guid is serialized directly as the root value of the body, without a wrapping
            // message.
            ProtoBuf.Serializer.Serialize(bodyStream, sessionID);
            Log.Verbose("---> {route}", "api/Session/Login");
            // Deserializes the reply body as a protobuf-encoded boolean.
            return _webApiClient.CallEndPoint<System.Boolean>("api/Session/Login", SecurityLevel.None, bodyStream).Do(x => Log.Verbose("<--- {route}", "api/Session/Login", x));
        }
        
        public IObservable<Connect.ServerProxy._Generated.Enums.SessionActivationResult> ActivateSession(System.String activationCode)
        {
            var bodyStream = new MemoryStream();
            ProtoBuf.Serializer.Serialize(bodyStream, activationCode);
            Log.Verbose("---> {route}", "api/Session/ActivateSession");
            // Waits until the client is at least Unconfirmed before sending.
            return _webApiClient.CallEndPoint<Connect.ServerProxy._Generated.Enums.SessionActivationResult>("api/Session/ActivateSession", SecurityLevel.Unconfirmed, bodyStream).Do(x => Log.Verbose("<--- {route}", "api/Session/ActivateSession", x));
        }
        
        public IObservable<UniRx.Unit> Logout()
        {
            Log.Verbose("---> {route}", "api/Session/Logout");
            // Sends no body of its own, though WebApiClient still posts its single prepended byte.
            return _webApiClient.CallEndPoint("api/Session/Logout", SecurityLevel.Confirmed).Do(x => Log.Verbose("<--- {route}", "api/Session/Logout", x));
        }
        
        public IObservable<UniRx.Unit> InvalidateOtherSessions()
        {
            Log.Verbose("---> {route}", "api/Session/InvalidateOtherSessions");
            return _webApiClient.CallEndPoint("api/Session/InvalidateOtherSessions", SecurityLevel.Confirmed).Do(x => Log.Verbose("<--- {route}", "api/Session/InvalidateOtherSessions", x));
        }
        
        public IObservable<UniRx.Unit> RefreshFirebaseToken(System.String newToken)
        {
            var bodyStream = new MemoryStream();
            ProtoBuf.Serializer.Serialize(bodyStream, newToken);
            Log.Verbose("---> {route}", "api/Session/RefreshFirebaseToken");
            return _webApiClient.CallEndPoint("api/Session/RefreshFirebaseToken", SecurityLevel.Confirmed, bodyStream).Do(x => Log.Verbose("<--- {route}", "api/Session/RefreshFirebaseToken", x));
        }
    }
}
