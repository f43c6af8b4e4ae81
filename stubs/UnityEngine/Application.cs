// Stand-in of UnityEngine.Application (not Unity's code): the player stand-in sets the data paths, and whether it runs as a phone.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string dataPath { get; set; } = Environment.CurrentDirectory;
        public static string persistentDataPath { get; set; } = Environment.CurrentDirectory;
        /// <summary>False (a desktop) unless the player runs in mobile mode; set before anything reads it.</summary>
        public static bool isMobilePlatform { get; set; }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get; set; } = true;
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>URLs opened so far (a desktop stand-in has no browser to hand them to).</summary>
        public static System.Collections.Generic.List<string> OpenedURLs = new System.Collections.Generic.List<string>();

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Console.WriteLine("OpenURL " + url);
        }

        /// <summary>Raised once by Quit (Unity's OnApplicationQuit moment).</summary>
        public static event Action quitting;

        internal static event Action<bool> paused;
        internal static bool hasQuit;

        /// <summary>Raises the quit stream (Observable.OnceApplicationQuit) once; the player stand-in then ends its frame loop.</summary>
        public static void Quit()
        {
            if (hasQuit) return;
            hasQuit = true;
            var handler = quitting;
            if (handler != null) handler();
        }

        /// <summary>For the player stand-in where Unity would send OnApplicationPause(paused): raises Observable.EveryApplicationPause.</summary>
        public static void SetPaused(bool isPaused)
        {
            var handler = paused;
            if (handler != null) handler(isPaused);
        }

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            var handler = logMessageReceived;
            if (handler != null) handler(condition, stackTrace, type);
        }
    }
}
