/*
 * Reads the device phone number and locale from the native phone plugin class. Both use
 * ExecuteMethod with a string result rather than CallAsync, and return that result as an
 * observable without further processing.
 */
using Connect.DependencyInjection;
using Connect.NativePluginInteraction.Internal;
using Connect.NativePluginInteraction.Messages;
using ProtoBuf;
using UniRx;

namespace Connect.NativePluginInteraction.Plugins
{

    [AndroidClass]
    public class AndroidPhonePlugin : AndroidPluginBase
    {
        protected override string JavaClassName => "ecom.connect.plugins.PhonePlugin";

        public IObservable<string> GetPhoneNumber()
        {
            return ExecuteMethod<string>("getDevicePhoneNumber");
        }

        public IObservable<string> GetLocale()
        {
            return ExecuteMethod<string>("getLocale");
        }       
    }
}
