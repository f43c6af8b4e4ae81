/*
 * Sends SMS messages and exposes incoming messages and conversations through the native SMS plugin
 * class. Each send is tagged with a random id, so its results can be picked out of the shared
 * native message stream. Conversations are loaded once on subscription and reloaded after each
 * application unpause, using the pause time as the cutoff.
 */
using System.Collections.Generic;
using System.Linq;
using Connect.DependencyInjection;
using Connect.NativePluginInteraction.Internal;
using Connect.NativePluginInteraction.Messages;
using Connect.UnityBridge;
using Connect.Utilities;
using Connect.Utilities.ExtensionMethods.Reactive;
using ProtoBuf;
using Random = Connect.Utilities.Random;
using UniRx;

namespace Connect.NativePluginInteraction.Plugins
{

    [AndroidClass]
    public class AndroidSMSPlugin : AndroidPluginBase
    {
        protected override string JavaClassName => "ecom.connect.plugins.SMSPlugin";


        public IObservable<IncomingSms> IncomingSMS => Listen().Select(x => x.IncomingSms).WhereNotNull();


        public IObservable<SmsSendResult> SendSMS(string receiverNumber, string messageBody)
        {
            // A random 20-character id links later SmsSendResult messages to this particular send.
            var messageID = Random.String(20, false);

            ExecuteMethod("sendSms", messageID, receiverNumber, messageBody);

            // Results for other ids are dropped. The stream emits each undelivered result, then
            // the first result with Delivered set, and completes after that one.
            return Listen().Select(x => x.SmsSendResult).WhereNotNull()
                .Where(result => result.Id == messageID)
                .TakeWhileInclusive(result => !result.Delivered);
        }

        public IObservable<List<SmsConversation>> LoadConversations()
        {
            // Observable.Create defers the work until subscription, so each subscriber gets its
            // own initial load and its own unpause watcher. DateTime.MinValue is used as the
            // timestamp for the first load, and each unpause passes its pause time, converted to
            // an Android timestamp, into a fresh loadConversations call.
            return Observable.Create<SmsConversations>(observer =>
            {
                //do initial load of conversations
                IObservable<System.DateTime> onInitialLoad = Observable.Return(System.DateTime.MinValue);

                //subscribe to regular updates
                IObservable<System.DateTime> onPauseWatcher =
                    Lifecycle.OnApplicationUnpause.Select(pt => pt.PauseTime);

                //merge both feeds into one, so we always have proper timestamps
                return Observable.Merge(onInitialLoad, onPauseWatcher)
                    .Select(t => t.ToAndroidTimestamp())
                    .Then(loadSinceTimestamp => CallAsync<SmsConversations>("loadConversations", loadSinceTimestamp))
                    .Subscribe(observer);
            }).Select(proto => proto.Conversations);
        }
    }
}
