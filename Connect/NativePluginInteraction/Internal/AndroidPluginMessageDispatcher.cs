/*
 * Turns the base64-encoded protobuf strings pushed by the native Android side into MessageWrapper
 * objects and republishes them. Zenject calls the injected method, which passes each string from
 * the provider through Deserialize, logs any log text it carries, then forwards the wrapper to the
 * subject exposed as OnNativePluginMessageReceived.
 */
using System;
using UniRx;
using Connect.Logging;
using Connect.NativePluginInteraction.Messages;
using ProtoBuf;
using System.IO;
using Connect.UnityBridge.Provider;
using Zenject;

namespace Connect.NativePluginInteraction.Internal
{
    internal class AndroidPluginMessageDispatcher
    {
        public IObservable<MessageWrapper> OnNativePluginMessageReceived { get { return _onNativePluginMessageReceived; } }
        private readonly Subject<MessageWrapper> _onNativePluginMessageReceived = new Subject<MessageWrapper>();

        [Inject]
        private void ListenToNativePlugins(INativePluginMessageProvider provider)
        {
            provider.OnNativePluginMessageReceived
                .Select(Deserialize)
                .Do(OnNewNativePluginMessage)
                .Subscribe(_onNativePluginMessageReceived.OnNext);
        }

        private MessageWrapper Deserialize(string serializedMessage)
        {
            // Input must be valid base64, or Convert.FromBase64String throws a FormatException,
            // which surfaces as an error in the Rx chain and ends this subscription.
            using (var ms = new MemoryStream(Convert.FromBase64String(serializedMessage)))
                return Serializer.Deserialize<MessageWrapper>(ms);
        }

        void OnNewNativePluginMessage(MessageWrapper msg)
        {
            // Only wrappers carrying a LogMessage produce output; every wrapper is forwarded
            // unchanged either way.
            if (msg.LogMessage != null)
                Log.Debug("[AndroidPlugin] {msg}", msg.LogMessage.Message);
        }
    }
}
