/*
 * Streams string messages received from a native plugin.
 */
using System;
using UniRx;

namespace Connect.UnityBridge.Provider
{
    public interface INativePluginMessageProvider
    {
        IObservable<string> OnNativePluginMessageReceived { get; }
    }
}
