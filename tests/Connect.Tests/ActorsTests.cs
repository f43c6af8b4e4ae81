/*
 * Actor messaging is tested on one dedicated thread. ActorThread starts a background thread that
 * first initializes the main-thread marker and then runs queued actions in order; Run queues a
 * body, blocks until it has run and rethrows any exception from it. The tests log the actor
 * service in as one fixed user and spawn a probe actor that records the requests it gets. They
 * check that a local Tell and a redirected request stay in the process, while a request to a
 * server actor leaves as a remoting frame through the loopback server and its answer comes back.
 */
using System.Collections.Concurrent;
using System.Reflection;
using Connect.Actors;
using Connect.Actors.Internal;
using Connect.Common.Interfaces;
using Connect.DependencyInjection;
using Connect.ServerProxy._Generated.Enums;
using Connect.ServerProxy._Generated.WebServices;
using Connect.ServerProxy.Internal;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Games;
using Google.Protobuf;
using WebSocketSharp;
using Xunit;

namespace Connect.Tests;

/// <summary>
/// The thread the actors live on: LocalActorRegistry only registers on the thread that first touched
/// Connect.UnityBridge.MainThread, so every actor test runs here, frames included.
/// </summary>
static class ActorThread
{
    /// <summary>
    /// Unbounded queue, so Add never blocks the caller; only the actor thread takes from it.
    /// </summary>
    static readonly BlockingCollection<Action> Work = new();

    static ActorThread()
    {
        new Thread(() =>
        {
            UnityBridge.MainThread.Initialize();
            // GetConsumingEnumerable blocks while the queue is empty, so this thread runs for the
            // whole process and executes the actions one at a time in the order queued.
            foreach (var action in Work.GetConsumingEnumerable()) action();
        }) { IsBackground = true, Name = "Actors main thread" }.Start();
    }

    public static void Run(Action body)
    {
        // Written on the actor thread and read here only after done is set.
        Exception failure = null;
        using var done = new ManualResetEventSlim();
        Work.Add(() =>
        {
            try { Assert.True(UnityBridge.MainThread.IsCurrent, "another thread touched MainThread first"); body(); }
            catch (Exception e) { failure = e; }
            finally { done.Set(); }
        });
        done.Wait();
        // ExceptionDispatchInfo rethrows the failure with its original stack trace, so an
        // assertion failing on the actor thread fails the calling test.
        if (failure != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
    }
}

/// <summary>
/// Tests in one xUnit collection do not run in parallel, so these never share the loopback server
/// with the others at the same time.
/// </summary>
[Collection("ConnectLoopback")]
public class ActorsTests
{
    /// <summary>
    /// One user for the whole class: every LogIn hands the actor service the same ID, so spawned
    /// actors get the address "user:" followed by it.
    /// </summary>
    static readonly Guid Me = Guid.NewGuid();

    public class Probe : IActor
    {
        public readonly List<IMessage> Received = new();

        /// <summary>
        /// Records each IsGameAvailableRequest the probe handles, in arrival order.
        /// </summary>
        public void SetupContext(IActorContext ctx) => ctx.Handle<IsGameAvailableRequest>(Received.Add);
    }

    static void LogIn()
    {
        // ActorService is internal, so it is found by name and resolved as its login listener to
        // log in without a server.
        var actorService = typeof(Router).Assembly.GetType("Connect.Actors.Internal.ActorService");
        ((IAccountLoginListener) Injector.Resolve(actorService)).OnLogin(Me);
    }

    [Fact]
    public void LocalTellReachesTheActorAndARedirectKeepsAMessageLocal()
    {
        ActorThread.Run(() =>
        {
            LogIn();
            var probe = Actor.Spawn<Probe>();
            Assert.Equal($"user:{Me}", probe.PID.Address);

            var framesBefore = ConnectLoopback.Frames.Count;
            var request = new IsGameAvailableRequest();
            probe.PID.Tell(request);
            // No frames have run yet, so the local Tell must already have delivered the very same
            // request object.
            Assert.Same(request, Assert.Single(probe.Instance.Received));

            var bot = PID.User(Guid.NewGuid(), "ChatSystem");
            // Any PID with the bot's address is mapped to the probe; every other PID passes
            // through unchanged.
            Router.RegisterRedirect(pid => pid.Address == bot.Address ? probe.PID : pid);
            bot.Request(new IsGameAvailableRequest(), probe.PID);
            // The request addressed to the ChatSystem PID lands on the probe instead, giving it a
            // second entry.
            Assert.Equal(2, probe.Instance.Received.Count);

            // Running frames gives any queued remote send time to go out; the frame count staying
            // at framesBefore shows neither message left the process.
            for (var frame = 0; frame < 10; frame++) { UnityEngine.FrameLoop.RunFrame(); Thread.Sleep(5); }
            Assert.Equal(framesBefore, ConnectLoopback.Frames.Count);
        });
    }

    [Fact]
    public void RemoteRequestLeavesAsARemotingFrameAndItsAnswerComesBack()
    {
        ActorThread.Run(() =>
        {
            LogIn();
            ConnectLoopback.MakeReachable();
            ConnectLoopback.Routes["api/Session/Login"] = _ => (200, ConnectLoopback.Serialize(true),
                new Dictionary<string, string> { ["Set-Cookie"] = "ConnectSession=actors1; path=/", ["SecurityLevel"] = "2" });
            ConnectLoopback.AnswerFrame = frame =>
            {
                var remoting = RemotingMessage.Parser.ParseFrom(frame);
                // Only an IsGameAvailableRequest to PlaySystem is answered; any other frame gets
                // null.
                if (remoting.Receiver.Id != "PlaySystem" || !(Any.Unpack(remoting.Message) is IsGameAvailableRequest)) return null;
                // The answer is addressed to the request's sender, the temporary actor that waits
                // for it.
                var answer = new RemotingMessage { Receiver = remoting.Sender, Message = Any.Pack(new IsGameAvailableResponse { GameIsAvailable = true }) };
                return answer.ToByteArray();
            };
            var client = Injector.Resolve<WebApiClient>();
            client.CurrentSecurityLevel.Value = SecurityLevel.None;

            // the login sets the socket's cookie, which WebSocketSharp refuses while the socket is open (007 then closes it and
            // reconnects, racing with what is sent meanwhile): the socket an earlier test left open is dropped first
            var router = Injector.Resolve<Router>();
            // Router's private socket wrapper and then its WebSocketSharp socket are reached by
            // field name, so these names must match the private fields.
            var wrapper = typeof(Router).GetField("_socket", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(router);
            var socket = (WebSocket) wrapper.GetType().GetField("_socket", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wrapper);
            ConnectLoopback.DropSocket();
            // Waits until the dropped socket is neither open nor closing, so the login below can
            // set its cookie.
            TestEnvironment.RunFramesUntil(() => socket.ReadyState != WebSocketState.Open && socket.ReadyState != WebSocketState.Closing);

            var loggedIn = false;
            Injector.Resolve<SessionWebService>().Login(Guid.NewGuid()).Subscribe(x => loggedIn = x);
            // Both the login result and the reopened socket are needed before the request is sent.
            TestEnvironment.RunFramesUntil(() => loggedIn && socket.ReadyState == WebSocketState.Open);

            bool? available = null;
            var completed = false;
            var framesBefore = ConnectLoopback.Frames.Count;
            PID.Server("PlaySystem").Request<IsGameAvailableResponse>(new IsGameAvailableRequest())
                .Subscribe(x => available = x.GameIsAvailable, () => completed = true);
            // completed is set by OnCompleted, which shows the response observable ended after its
            // answer.
            TestEnvironment.RunFramesUntil(() => completed);

            Assert.True(available);
            Assert.Contains("ConnectSession=", ConnectLoopback.WebSocketCookie);
            // The first frame sent after framesBefore was taken is the request itself.
            var sent = RemotingMessage.Parser.ParseFrom(ConnectLoopback.Frames[framesBefore]);
            Assert.Equal("PlaySystem", sent.Receiver.Id);
            Assert.Equal($"user:{Me}", sent.Sender.Address);
            Assert.IsType<IsGameAvailableRequest>(Any.Unpack(sent.Message));

            // the temporary request actor is gone once it has its answer
            var registry = typeof(Router).Assembly.GetType("Connect.Actors.Internal.LocalActorRegistry");
            // Looking the sender's ID up in the local registry yields null once the answer has
            // arrived.
            Assert.Null(registry.GetMethod("Get").Invoke(null, new object[] { sent.Sender.Id }));

            // a Tell leaves without a sender
            PID.User(Guid.NewGuid(), "ChatSystem").Tell(new IsGameAvailableRequest());
            // framesBefore + 2 counts the request frame and this Tell's frame.
            TestEnvironment.RunFramesUntil(() => ConnectLoopback.Frames.Count == framesBefore + 2);
            Assert.Null(RemotingMessage.Parser.ParseFrom(ConnectLoopback.Frames[framesBefore + 1]).Sender);

            // a late answer to that gone request actor is dropped, and the answers after it still come in
            ConnectLoopback.AnswerFrame = frame =>
            {
                var remoting = RemotingMessage.Parser.ParseFrom(frame);
                // ChatSystem frames are now answered to the first request's sender, which no
                // longer exists; PlaySystem frames still go back to their own sender.
                var receiver = remoting.Receiver.Id == "PlaySystem" ? remoting.Sender : remoting.Receiver.Id == "ChatSystem" ? sent.Sender : null;
                return receiver == null ? null : new RemotingMessage { Receiver = receiver, Message = Any.Pack(new IsGameAvailableResponse { GameIsAvailable = true }) }.ToByteArray();
            };
            PID.User(Guid.NewGuid(), "ChatSystem").Tell(new IsGameAvailableRequest());
            completed = false;
            PID.Server("PlaySystem").Request<IsGameAvailableResponse>(new IsGameAvailableRequest()).Subscribe(_ => { }, () => completed = true);
            // Completion here shows the answer to the removed actor did not block the answers
            // after it.
            TestEnvironment.RunFramesUntil(() => completed);
        });
    }
}
