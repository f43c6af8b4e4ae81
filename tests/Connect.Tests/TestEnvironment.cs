using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Connect.Tests;

/// <summary>Points the engine's data paths at a fresh folder before any test touches Storage, and drives frames.</summary>
static class TestEnvironment
{
    /// <summary>
    /// The folder is unique to this run, so leftovers from earlier runs are never read as this
    /// run's data.
    /// </summary>
    public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "connect-tests-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// A module initializer runs before any other code in the test assembly, so Storage sees these
    /// paths from its first use.
    /// </summary>
    [ModuleInitializer]
    internal static void Initialize()
    {
        Directory.CreateDirectory(DataPath);
        Application.dataPath = DataPath;
        Application.persistentDataPath = DataPath;
    }

    static readonly Lazy<bool> backgroundWorker = new(() => { Connect.ThreadSupport.BackgroundWorkerThread.Start(); return true; });

    /// <summary>Starts the background worker once for the whole run, as the program's start does.</summary>
    public static void StartBackgroundWorker() => _ = backgroundWorker.Value;

    /// <summary>Runs frames until the condition holds (real I/O may take a moment), failing after the timeout.</summary>
    public static void RunFramesUntil(Func<bool> condition, int timeoutMs = 10000)
    {
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            // The timeout is checked before each frame, so a condition that never holds ends with
            // TimeoutException instead of hanging the run.
            if (watch.ElapsedMilliseconds > timeoutMs) throw new TimeoutException("condition not met within " + timeoutMs + " ms");
            FrameLoop.RunFrame();
            // The short sleep lets I/O threads make progress between frames.
            Thread.Sleep(5);
        }
    }

    /// <summary>Waits, without running frames, until the condition holds (another process or thread is doing the work).</summary>
    public static void WaitUntil(Func<bool> condition, int timeoutMs = 30000, int pollMs = 50)
    {
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            if (watch.ElapsedMilliseconds > timeoutMs) throw new TimeoutException("condition not met within " + timeoutMs + " ms");
            Thread.Sleep(pollMs);
        }
    }

    /// <summary>
    /// Port 0 makes the OS choose a free port. The listener is stopped before the port is used, so
    /// another process could take it in between.
    /// </summary>
    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint) listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

/// <summary>A loopback HTTP server that answers each request with the handler's status and body.</summary>
sealed class LoopbackHttpServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    public readonly string Url;
    public readonly List<(string Method, string Path, byte[] Body, WebHeaderCollection Headers)> Requests = new();

    public LoopbackHttpServer(Func<HttpListenerRequest, (int Status, byte[] Body, Dictionary<string, string> Headers)> handler)
    {
        var port = TestEnvironment.FreePort();
        Url = $"http://127.0.0.1:{port}/";
        listener.Prefixes.Add(Url);
        listener.Start();
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContextAsync throws once the listener is closed, and that ends the loop.
                try { context = await listener.GetContextAsync(); } catch { return; }
                var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                var headers = new WebHeaderCollection();
                headers.Add(context.Request.Headers);
                // The lock is needed because tests read Requests while this loop adds to it.
                lock (Requests) Requests.Add((context.Request.HttpMethod, context.Request.Url.AbsolutePath, body.ToArray(), headers));
                var (status, reply, replyHeaders) = handler(context.Request);
                context.Response.StatusCode = status;
                if (replyHeaders != null)
                    foreach (var h in replyHeaders) context.Response.Headers[h.Key] = h.Value;
                // Content-Length is set for HEAD as well, but only other methods get a body.
                context.Response.ContentLength64 = reply.Length;
                if (context.Request.HttpMethod != "HEAD") context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        });
    }

    public void Dispose() => listener.Close();
}
