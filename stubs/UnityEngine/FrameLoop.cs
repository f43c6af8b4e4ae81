// Stand-in of the Unity player's frame loop (not Unity's code): one call of RunFrame is one frame.
// The player stand-in calls it about 30 times a second; tests call it directly.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    public static class FrameLoop
    {
        static readonly ConcurrentQueue<Action> queued = new ConcurrentQueue<Action>();
        static int mainThreadId = Thread.CurrentThread.ManagedThreadId;

        /// <summary>Frames run so far.</summary>
        public static int FrameCount { get; private set; }

        /// <summary>Raised once a frame on the main thread, after the queued work.</summary>
        public static event Action Update;

        /// <summary>True on the thread that runs the frames.</summary>
        public static bool IsMainThread { get { return Thread.CurrentThread.ManagedThreadId == mainThreadId; } }

        /// <summary>Queues work for the next frame; safe from any thread.</summary>
        public static void Post(Action action) { queued.Enqueue(action); }

        /// <summary>Runs one frame on the calling thread, which becomes the main thread.</summary>
        public static void RunFrame()
        {
            mainThreadId = Thread.CurrentThread.ManagedThreadId;
            FrameCount++;
            int n = queued.Count;
            Action action;
            while (n-- > 0 && queued.TryDequeue(out action))
                Run(action);
            var update = Update;
            if (update != null)
                foreach (Action handler in update.GetInvocationList())
                    Run(handler);
        }

        static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
