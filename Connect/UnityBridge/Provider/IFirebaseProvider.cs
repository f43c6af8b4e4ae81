/*
 * Exposes Firebase Cloud Messaging events as streams: received registration tokens and incoming
 * messages.
 */
using System;
using UniRx;
using Firebase.Messaging;

namespace Connect.UnityBridge.Provider
{
    public interface IFirebaseProvider
    {
        IObservable<string> OnTokenReceived { get; }

        IObservable<FirebaseMessage> OnMessageReceived { get; }
    }
}
