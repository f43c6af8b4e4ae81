/*
 * Starts and stops audio recording through the native microphone plugin class using CallAsync.
 * Starting yields only a Unit completion signal, while stopping yields the recorded audio as an
 * AudioRecording message.
 */
using Connect.DependencyInjection;
using Connect.NativePluginInteraction.Internal;
using Connect.NativePluginInteraction.Messages;
using ProtoBuf;
using UniRx;

namespace Connect.NativePluginInteraction.Plugins
{
    [AndroidClass]
    public class AndroidMicrophonePlugin : AndroidPluginBase
    {
        protected override string JavaClassName => "ecom.connect.plugins.MicrophonePlugin";

        public IObservable<Unit> StartRecording()
        {
            return CallAsync("startRecording");
        }

        public IObservable<AudioRecording> StopRecording()
        {
            return CallAsync<AudioRecording>("stopRecording");
        }
    }
}
