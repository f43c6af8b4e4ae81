/*
 * Tests the networking and threading helpers, driving async work by running frames until a
 * condition holds. HttpRequest and FileDownload run against a loopback server. NetworkStatus
 * follows the global reachability value, and background results come back on the frame-loop
 * thread. It also checks ActivityThread start order, commands, and the reactive deque, sorted
 * collection and set.
 */
using System.Text;
using Connect.Networking;
using Connect.ThreadSupport;
using Connect.Utilities;
using Connect.Utilities.Collections;
using UniRx;
using UnityEngine;
using Xunit;

namespace Connect.Tests;

public class NetworkingTests
{
    [Fact]
    public void HttpRequestPostsAndReadsTheReplyAndReportsAnErrorStatus()
    {
        // The handler picks its reply by path: /missing gets 404 with "gone", and every other path
        // gets 200 with "pong" and an X-Reply header.
        using var server = new LoopbackHttpServer(request => request.Url.AbsolutePath == "/missing"
            ? (404, Encoding.UTF8.GetBytes("gone"), null)
            : (200, Encoding.UTF8.GetBytes("pong"), new Dictionary<string, string> { ["X-Reply"] = "yes" }));

        HttpRequest.Response? response = null;
        // Passing a body sends it to the server, which records it. The response arrives as a
        // nullable struct, hence .Value.
        HttpRequest.Create(server.Url + "ping", Encoding.UTF8.GetBytes("ping")).Subscribe(r => response = r);
        TestEnvironment.RunFramesUntil(() => response != null);
        Assert.Equal("pong", new StreamReader(response.Value.Body).ReadToEnd());
        // The upper-case key finds the X-Reply header, so the header lookup ignores case.
        Assert.Equal("yes", response.Value.ResponseHeaders["X-REPLY"]);
        Assert.Equal("ping", Encoding.UTF8.GetString(server.Requests.Single().Body));

        Exception error = null;
        // An error status comes through OnError as a WWWErrorException carrying the status code.
        HttpRequest.Create(server.Url + "missing").Subscribe(_ => { }, e => error = e);
        TestEnvironment.RunFramesUntil(() => error != null);
        Assert.Equal(System.Net.HttpStatusCode.NotFound, Assert.IsType<WWWErrorException>(error).StatusCode);
    }

    [Fact]
    public void FileDownloadWritesTheFileAndReportsProgress()
    {
        // Casting to byte makes the 100000 bytes cycle through 0 to 255.
        var content = Enumerable.Range(0, 100000).Select(i => (byte) i).ToArray();
        using var server = new LoopbackHttpServer(_ => (200, content, null));
        var target = Path.Combine(TestEnvironment.DataPath, "download.bin");

        var progress = new List<FileDownload.Progress>();
        var done = false;
        FileDownload.Start(server.Url + "file.bin", target).Subscribe(progress.Add, () => done = true);
        TestEnvironment.RunFramesUntil(() => done);

        Assert.Equal(content, File.ReadAllBytes(target));
        // The last progress report covers all 100000 bytes and a progress of 1.
        Assert.Equal(content.Length, progress.Last().BytesDownloaded);
        Assert.Equal(1f, progress.Last().NormalizedProgress);
    }

    [Fact]
    public void FileDownloadFailsOnAnErrorStatusOrANetworkErrorAndKeepsTheTarget()
    {
        using var server = new LoopbackHttpServer(_ => (404, Encoding.UTF8.GetBytes("not found"), null));
        var target = Path.Combine(TestEnvironment.DataPath, "kept.bin");
        File.WriteAllText(target, "kept");
        // Covers two failures: a 404 reply, and a free port with no listener, which gives a
        // connection error.
        foreach (var url in new[] { server.Url + "missing.bin", $"http://127.0.0.1:{TestEnvironment.FreePort()}/file.bin" })
        {
            Exception error = null;
            // Completing also records an error, so a download that succeeds does not hang the wait
            // and fails the message check.
            FileDownload.Start(url, target).Subscribe(_ => { }, e => error = e, () => error = new Exception("completed"));
            TestEnvironment.RunFramesUntil(() => error != null);
            Assert.StartsWith("FileDownload " + url, error.Message);
            // A failed download leaves the existing target file unchanged.
            Assert.Equal("kept", File.ReadAllText(target));
        }
    }

    [Fact]
    public void NetworkStatusFollowsReachability()
    {
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // NetworkStatus updates over frames, so wait for it after each change to reachability.
        TestEnvironment.RunFramesUntil(() => NetworkStatus.HasWIFI.Value);

        // Triggering the availability check is what makes the server reachability become true.
        NetworkStatus.NetworkAvailabilityTrigger.Execute();
        TestEnvironment.RunFramesUntil(() => NetworkStatus.IsServerReachable.Value);

        Application.internetReachability = NetworkReachability.NotReachable;
        TestEnvironment.RunFramesUntil(() => !NetworkStatus.IsServerReachable.Value && !NetworkStatus.HasWIFI.Value);
        // Restored because reachability is global and other tests expect LAN.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    [Fact]
    public void BackgroundWorkComesBackOnTheFrameLoop()
    {
        // The background worker must be running before work is enqueued.
        TestEnvironment.StartBackgroundWorker();
        var workerThread = 0;
        var resultThread = 0;
        var result = 0;
        BackgroundWorkerThread.Enqueue(() => { workerThread = Environment.CurrentManagedThreadId; return 42; })
            .Subscribe(r => { result = r; resultThread = Environment.CurrentManagedThreadId; });

        TestEnvironment.RunFramesUntil(() => result == 42);
        // The work ran on another thread, while the result was delivered on the thread that runs
        // the frames.
        Assert.NotEqual(Environment.CurrentManagedThreadId, workerThread);
        Assert.Equal(Environment.CurrentManagedThreadId, resultThread);

        Exception error = null;
        // An exception thrown by the work is delivered through OnError.
        BackgroundWorkerThread.Enqueue<int>(() => throw new InvalidOperationException("failed")).Subscribe(_ => { }, e => error = e);
        TestEnvironment.RunFramesUntil(() => error != null);
        Assert.Equal("failed", error.Message);
    }

    /// <summary>An activity thread that keeps what its own constructor set.</summary>
    sealed class NamedThread : ActivityThread
    {
        readonly string name;
        public string Seen;
        public NamedThread(string name) { this.name = name; }
        /// <summary>
        /// Records the name set by the constructor, then returns false.
        /// </summary>
        protected override bool ExecuteNext() { Seen = name; return false; }
    }

    [Fact]
    public void AnActivityThreadRunsOnceStartedAfterItsConstructor()
    {
        // Start is called after the constructor, so the name field is set before ExecuteNext runs
        // on the thread.
        var thread = new NamedThread("worker");
        thread.Start();
        TestEnvironment.WaitUntil(() => thread.Seen != null);
        Assert.Equal("worker", thread.Seen);
    }

    [Fact]
    public void CommandsAndReactiveCollectionsKeepTheirRules()
    {
        var runs = 0;
        // A single-use command runs once, however often it is executed.
        var singleUse = Command.CreateSingleUse(() => runs++);
        singleUse.Execute();
        singleUse.Execute();
        Assert.Equal(1, runs);

        var canExecute = new ReactiveProperty<bool>(false);
        // The first Execute is ignored while canExecute is false. The second one runs and brings
        // the count to 2.
        var gated = Command.Create(canExecute, () => runs++);
        gated.Execute();
        canExecute.Value = true;
        gated.Execute();
        Assert.Equal(2, runs);

        var deque = new ReactiveDeque<int>();
        var added = new List<int>();
        deque.ObserveAdd().Subscribe(e => added.Add(e.Value));
        deque.AddToBack(2);
        deque.AddToFront(1);
        deque.AddToBack(3);
        // ObserveAdd reports values in the order they were added, while the contents are ordered
        // front to back.
        Assert.Equal(new[] { 2, 1, 3 }, added);
        Assert.Equal(new[] { 1, 2, 3 }, deque.ToArray());
        Assert.Equal(3, deque.RemoveFromBack());
        Assert.Equal(1, deque.RemoveFromFront());

        // The comparison a < b keeps the collection in ascending order.
        var sorted = new SortedReactiveCollection<int>((a, b) => a < b);
        sorted.Add(5);
        sorted.Add(1);
        sorted.Add(3);
        Assert.Equal(new[] { 1, 3, 5 }, sorted.ToArray());

        var set = new ReactiveHashSet<string>();
        var notifications = 0;
        // The duplicate Add returns false. Subscribing and the two Add calls give a notification
        // count of 2.
        set.Subscribe(_ => notifications++);
        Assert.True(set.Add("a"));
        Assert.False(set.Add("a"));
        Assert.Equal(2, notifications);
    }
}
