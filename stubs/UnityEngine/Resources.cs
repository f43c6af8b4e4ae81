// Plain stand-in of Unity's Resources and asynchronous operations, written for this project; not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An operation that completes on the frame loop; waiters run on the main thread.</summary>
    public class AsyncOperation
    {
        readonly object gate = new object();
        List<Action> waiters;
        bool done;

        public bool isDone { get { lock (gate) return done; } }
        /// <summary>
        /// This stub jumps from 0 to 1, while Unity reports fractions in between as the operation
        /// runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }

        internal void Complete()
        {
            List<Action> run;
            lock (gate) { if (done) return; done = true; run = waiters; waiters = null; }
            if (run == null) return;
            foreach (var action in run)
                try { action(); } catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Runs the action when the operation completes, or on the next frame if it has.</summary>
        internal void WhenDone(Action action)
        {
            lock (gate) { if (!done) { (waiters ?? (waiters = new List<Action>())).Add(action); return; } }
            FrameLoop.Post(action);
        }
    }

    internal static class AsyncOperationExtensions
    {
        internal static T CompleteNextFrame<T>(this T op) where T : AsyncOperation { FrameLoop.Post(op.Complete); return op; }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets { get; internal set; } = new Object[0];
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    /// <summary>Loads from the output folder's Resources/ (AppContext.BaseDirectory + "Resources/"), the path given without extension:
    /// .png/.jpg/.jpeg become a Texture2D, any other file a TextAsset.</summary>
    public static class Resources
    {
        internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path)
        {
            string file = Find(path);
            if (file == null) return null;
            byte[] data = File.ReadAllBytes(file);
            string ext = Path.GetExtension(file).ToLowerInvariant();
            Object result;
            if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(data);
                result = tex;
            }
            else result = new TextAsset(data);
            result.name = Path.GetFileNameWithoutExtension(file);
            return result;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            // This stub reads the file at once on the calling thread, and only the completion
            // waits a frame, while Unity loads in the background.
            return new ResourceRequest { asset = Load(path) }.CompleteNextFrame();
        }

        static string Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string full = Path.Combine(Root, path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            var files = Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)).OrderBy(f => f, StringComparer.Ordinal).ToList();
            return files.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name)
                ?? files.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
