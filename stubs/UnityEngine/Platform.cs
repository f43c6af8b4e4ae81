// Plain stand-in of Unity's device and graphics interfaces, written for this project; not Unity's code.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        static string id;

        /// <summary>40 hex digits from the machine id and Application.persistentDataPath (one data folder, one device); settable by the player.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (id == null)
                {
                    string machine = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                    id = string.Concat(SHA1.HashData(Encoding.UTF8.GetBytes(machine + "|" + Application.persistentDataPath)).Select(b => b.ToString("x2")));
                }
                return id;
            }
            set { id = value; }
        }

        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceModel { get { return RuntimeInformation.OSDescription; } }
        public static DeviceType deviceType { get { return Application.isMobilePlatform ? DeviceType.Handheld : DeviceType.Desktop; } }
        /// <summary>Megabytes.</summary>
        public static int graphicsMemorySize { get { return 1024; } }
        /// <summary>Megabytes.</summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
    }

    public static class GL
    {
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public static class Graphics
    {
        public static void DrawTexture(Rect screenRect, Texture texture) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder) { }
    }
}

namespace UnityEngine.VR
{
    public static class VRSettings
    {
        public static bool enabled { get; set; }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>Imported and aliased by the project; none of its members is called.</summary>
    public static class Assert { }
}
