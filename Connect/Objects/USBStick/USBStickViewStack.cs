/*
 * Holds the USB stick view, loaded once with a freshly built view model.
 */
using Connect.GUISupport;
using Zenject;

namespace Connect.Objects.USBStick
{
    public class USBStickViewStack : ViewStack
    {
        [Inject]
        private ViewModels.USBStick.Builder USBStickBuilder;

        public USBStickViewStack() : base("USBStick")
        {

        }

        /// <summary>
        /// Zenject calls this after field injection, so USBStickBuilder is already set when Build
        /// runs.
        /// </summary>
        [Inject]
        private void Init()
        {
            Load(USBStickBuilder.Build());
        }
    }

}
