/*
 * Caches device identity and platform facts from Unity once, when the static constructor runs on
 * first access.
 */
using Connect.Utilities.ExtensionMethods;
using UnityEngine;

namespace Connect.UnityBridge
{
    public static class Device
    {
        public static string Identifier { get; }
        public static string Name { get; }
        public static string Type { get; }
        public static string Model { get; }
        public static bool IsMobile { get; }

        static Device()
        {
            Identifier = SystemInfo.deviceUniqueIdentifier;
            Name = SystemInfo.deviceName;
            Type = SystemInfo.deviceType.ToString();
            Model = SystemInfo.deviceModel;
            IsMobile = Application.isMobilePlatform;
        }

        /// <summary>
        /// Does nothing itself; calling it forces the static constructor to run, so the values are
        /// read at that point and on that thread.
        /// </summary>
        public static void Initialize()
        {
        }
    }
}
