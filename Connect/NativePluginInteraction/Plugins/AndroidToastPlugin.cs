/*
 * Shows an Android toast with the given text by calling showToast on the Java plugin class; the
 * call returns nothing to C#.
 */
using Connect.DependencyInjection;
using Connect.NativePluginInteraction.Internal;

namespace Connect.NativePluginInteraction.Plugins
{
    [AndroidClass]
    public class AndroidToastPlugin : AndroidPluginBase
    {
        protected override string JavaClassName => "ecom.connect.plugins.ToastPlugin";

        public void ShowToast(string text)
        {
            ExecuteMethod("showToast", text);
        }
    }
}
