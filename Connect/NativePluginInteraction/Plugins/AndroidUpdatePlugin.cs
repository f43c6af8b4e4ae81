/*
 * Asks the native updater plugin class to install the APK at the given file path. The call returns
 * nothing to the caller.
 */
using Connect.DependencyInjection;
using Connect.NativePluginInteraction.Internal;

namespace Connect.NativePluginInteraction.Plugins
{
    [AndroidClass]
    public class AndroidUpdatePlugin : AndroidPluginBase
    {
        protected override string JavaClassName
        {
            get { return "ecom.connect.plugins.UpdaterPlugin"; }
        }

        public void InstallAPK(string filePath)
        {
            ExecuteMethod("installAPK", filePath);
        }
    }
}
