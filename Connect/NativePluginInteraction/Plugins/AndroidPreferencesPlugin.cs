/*
 * Reads and writes persisted string values by key through a Java plugin class, forwarding each
 * call through AndroidPluginBase.ExecuteMethod.
 */
using Connect.DependencyInjection;
using Connect.NativePluginInteraction.Internal;
using UniRx;

namespace Connect.NativePluginInteraction.Plugins
{
    /// <summary>
    /// Key/value pairs kept by Android (SharedPreferences) across app starts.
    /// </summary>
    [AndroidClass]
    public class AndroidPreferencesPlugin : AndroidPluginBase
    {
        protected override string JavaClassName => "ecom.connect.plugins.PreferencesPlugin";

        public IObservable<string> ReadValue(string key)
        {
            return ExecuteMethod<string>("readValue", key);
        }

        public void WriteValue(string key, string value)
        {
            // The void return gives the caller no result and no error.
            ExecuteMethod("writeValue", key, value);
        }
    }
}
