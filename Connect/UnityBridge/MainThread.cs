/*
 * Remembers the thread that first touches this class and compares against it.
 */
using System.Threading;

namespace Connect.UnityBridge
{
    public static class MainThread
    {
        private static readonly Thread unityMainThread;

        static MainThread()
        {
            unityMainThread = Thread.CurrentThread;
        }

        /// <summary>
        /// Call early from Unity's main thread so the static constructor captures that thread.
        /// </summary>
        public static void Initialize()
        {
        }

        public static bool IsCurrent
        {
            get
            {
                return (Thread.CurrentThread == unityMainThread);
            }
        }
    }
}
