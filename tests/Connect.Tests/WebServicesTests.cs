/*
 * A loopback HTTP server and the web-service clients are tested against each other. A module
 * initializer forces the static constructor, which starts the listener and points
 * GlobalConfiguration's ConnectServer at it before other code reads it. Tests register a Route per
 * path, call a service resolved from the Injector, run frames until the callback fires, then
 * inspect the Requests that Serve recorded. Routes, Requests and the client singletons persist
 * across tests, so tests reset the client state and read the last or newly added requests.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Runtime.CompilerServices;
using Connect.Configuration;
using Connect.DependencyInjection;
using Connect.Networking;
using Connect.ServerProxy._Generated.DTOs;
using Connect.ServerProxy._Generated.Enums;
using Connect.ServerProxy._Generated.WebServices;
using Connect.ServerProxy.Internal;
using Connect.Utilities;
using ProtoBuf;
using UniRx;
using UnityEngine;
using Xunit;

namespace Connect.Tests;

/// <summary>
/// One loopback server on a free port for the web services (POST api/...), the connectivity probe, static files and the
/// actor WebSocket on "/"; GlobalConfiguration.ConnectServer points at it (http/ws on 127.0.0.1) from the module's start,
/// before anything creates the Router, whose socket address is fixed when it is built.
/// </summary>
static partial class ConnectLoopback
{
    /// <summary>
    /// The route gets the raw posted body and returns a status, a reply body and optional headers
    /// (null means none).
    /// </summary>
    public delegate (int Status, byte[] Body, Dictionary<string, string> Headers) Route(byte[] body);

    /// <summary>
    /// Keys have no leading slash, such as "api/Session/Login", because Serve trims '/' before the
    /// lookup.
    /// </summary>
    public static readonly ConcurrentDictionary<string, Route> Routes = new();
    /// <summary>
    /// Written from Serve's thread and read by tests, so every access takes a lock on the list.
    /// </summary>
    public static readonly List<(string Path, byte[] Body, string Cookie)> Requests = new();
    public static readonly List<byte[]> Frames = new();
    /// <summary>
    /// Returning null sends no reply to a received frame.
    /// </summary>
    public static Func<byte[], byte[]> AnswerFrame = _ => null;
    public static string WebSocketCookie;
    public static readonly string Url;

    static readonly HttpListener Listener = new();

    static ConnectLoopback()
    {
        var port = TestEnvironment.FreePort();
        Url = $"http://127.0.0.1:{port}/";
        Listener.Prefixes.Add(Url);
        Listener.Start();
        Task.Run(Serve);

        var server = Singleton<GlobalConfiguration>.Instance.ConnectServer;
        server.Protocol.Set("http");
        server.URL.Set("127.0.0.1");
        server.Port.Set(port.ToString());
        server.WebsocketProtocol.Set("ws");
    }

    [ModuleInitializer]
    internal static void Start()
    {
        TestEnvironment.Initialize();
        // RunClassConstructor runs the static constructor at most once, so the server settings are
        // in place at module load.
        RuntimeHelpers.RunClassConstructor(typeof(ConnectLoopback).TypeHandle);
    }

    /// <summary>The device is online and the server was heard from just now (the job's gate for every call).</summary>
    public static void MakeReachable()
    {
        // The gate needs both a reachable network and a successful probe. Serve answers
        // /connectivityCheck with 200 unless a route replaces it.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        NetworkStatus.NetworkAvailabilityTrigger.Execute();
        TestEnvironment.RunFramesUntil(() => NetworkStatus.IsServerReachable.Value);
    }

    /// <summary>The body a web-service call posted, without its 0xFF marker.</summary>
    public static MemoryStream Payload(byte[] body) => new(body, 1, body.Length - 1);

    public static byte[] Serialize<T>(T value)
    {
        var stream = new MemoryStream();
        Serializer.Serialize(stream, value);
        return stream.ToArray();
    }

    /// <summary>
    /// The path goes without its leading slash. A copy is taken under the lock, so callers can
    /// enumerate it while Serve adds entries.
    /// </summary>
    public static List<(string Path, byte[] Body, string Cookie)> RequestsTo(string path)
    {
        lock (Requests) return Requests.Where(r => r.Path == "/" + path).ToList();
    }

    static async Task Serve()
    {
        while (Listener.IsListening)
        {
            HttpListenerContext context;
            // Once the listener is closed, GetContextAsync throws and the loop ends.
            try { context = await Listener.GetContextAsync(); } catch { return; }
            // When ForwardPort is nonzero, every request goes to Forward; otherwise WebSocket
            // upgrades go to Relay.
            if (context.Request.IsWebSocketRequest) { _ = Task.Run(() => ForwardPort != 0 ? Forward(context) : Relay(context)); continue; }
            if (ForwardPort != 0) { _ = Task.Run(() => Forward(context)); continue; }

            // The request is recorded before the route lookup, so unrouted requests that get a 501
            // still show in Requests.
            var body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            var path = context.Request.Url.AbsolutePath;
            lock (Requests) Requests.Add((path, body.ToArray(), context.Request.Headers["Cookie"]));

            // POST /api/File/UploadFile trims to "api/File/UploadFile" and runs that route. Any
            // other unregistered path except /connectivityCheck gets 501 with an empty body.
            var (status, reply, headers) = Routes.TryGetValue(path.TrimStart('/'), out var route)
                ? route(body.ToArray())
                : path == "/connectivityCheck" ? (200, new byte[0], null) : (501, new byte[0], null);
            context.Response.StatusCode = status;
            if (headers != null)
                foreach (var header in headers) context.Response.Headers[header.Key] = header.Value;
            context.Response.ContentLength64 = reply.Length;
            // A HEAD reply carries Content-Length but no body.
            if (context.Request.HttpMethod != "HEAD") context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }
    }

    static async Task Relay(HttpListenerContext context)
    {
        // The upgrade request's cookie is kept so tests can check the session the socket carries.
        WebSocketCookie = context.Request.Headers["Cookie"];
        var socket = accepted = (await context.AcceptWebSocketAsync(null)).WebSocket;
        // Messages longer than 64 KiB are assembled across several receives until EndOfMessage.
        var buffer = new byte[65536];
        while (socket.State == System.Net.WebSockets.WebSocketState.Open)
        {
            var frame = new MemoryStream();
            System.Net.WebSockets.WebSocketReceiveResult result;
            do
            {
                try { result = await socket.ReceiveAsync(buffer, CancellationToken.None); } catch { return; }
                frame.Write(buffer, 0, result.Count);
            } while (!result.EndOfMessage);
            // Text messages are neither recorded nor answered.
            if (result.MessageType != System.Net.WebSockets.WebSocketMessageType.Binary) continue;

            lock (Frames) Frames.Add(frame.ToArray());
            var answer = AnswerFrame(frame.ToArray());
            if (answer != null)
                await socket.SendAsync(answer, System.Net.WebSockets.WebSocketMessageType.Binary, true, CancellationToken.None);
        }
    }
}

[Collection("ConnectLoopback")]
public class WebServicesTests
{
    /// <summary>
    /// The Login route returns this in Set-Cookie, and the client is expected to store it verbatim.
    /// </summary>
    const string SessionCookie = "ConnectSession=3f2a9c; path=/";

    [Fact]
    public void LoginPostsTheMarkedBodyKeepsTheCookieAndRaisesTheSecurityLevel()
    {
        var client = Injector.Resolve<WebApiClient>();
        // The client is shared between tests, so the level is reset before each run.
        client.CurrentSecurityLevel.Value = SecurityLevel.None;
        ConnectLoopback.MakeReachable();
        ConnectLoopback.Routes["api/Session/Login"] = _ => (200, ConnectLoopback.Serialize(true),
            new Dictionary<string, string> { ["Set-Cookie"] = SessionCookie, ["SecurityLevel"] = "2" });
        ConnectLoopback.Routes["api/Session/RefreshFirebaseToken"] = _ => (200, new byte[0], null);

        var sessionID = Guid.NewGuid();
        bool? loggedIn = null;
        Injector.Resolve<SessionWebService>().Login(sessionID).Subscribe(x => loggedIn = x);
        TestEnvironment.RunFramesUntil(() => loggedIn != null);

        Assert.True(loggedIn);
        var login = ConnectLoopback.RequestsTo("api/Session/Login").Last();
        // Every posted body starts with the 0xFF marker, which Payload skips before deserializing.
        Assert.Equal(0xFF, login.Body[0]);
        Assert.Equal(sessionID, Serializer.Deserialize<Guid>(ConnectLoopback.Payload(login.Body)));
        Assert.Equal(SessionCookie, client.Cookie.Value);
        Assert.Equal(SecurityLevel.Confirmed, client.CurrentSecurityLevel.Value);

        var refreshed = false;
        Injector.Resolve<SessionWebService>().RefreshFirebaseToken("token-1").Subscribe(_ => refreshed = true);
        TestEnvironment.RunFramesUntil(() => refreshed);

        var refresh = ConnectLoopback.RequestsTo("api/Session/RefreshFirebaseToken").Last();
        // The later call sends back the cookie stored from the login reply.
        Assert.Equal(SessionCookie, refresh.Cookie);
        Assert.Equal("token-1", Serializer.Deserialize<string>(ConnectLoopback.Payload(refresh.Body)));
    }

    [Fact]
    public void ACallWaitsForItsSecurityLevel()
    {
        var client = Injector.Resolve<WebApiClient>();
        client.Cookie.Value = SessionCookie;
        client.CurrentSecurityLevel.Value = SecurityLevel.Unconfirmed;
        ConnectLoopback.MakeReachable();
        ConnectLoopback.Routes["api/Profile/UpdateNickname"] = _ => (200, new byte[0], null);

        var done = false;
        Injector.Resolve<ProfileWebService>().UpdateNickname("Ada").Subscribe(_ => done = true);
        // Twenty frames give the call a chance to be sent. None may be sent while the level stays
        // Unconfirmed.
        for (var frame = 0; frame < 20; frame++) { FrameLoop.RunFrame(); Thread.Sleep(5); }
        Assert.Empty(ConnectLoopback.RequestsTo("api/Profile/UpdateNickname"));

        client.CurrentSecurityLevel.Value = SecurityLevel.Confirmed;
        TestEnvironment.RunFramesUntil(() => done);
        Assert.Single(ConnectLoopback.RequestsTo("api/Profile/UpdateNickname"));
    }

    [Fact]
    public void A503IsRetriedAndAServerErrorFailsTheCall()
    {
        var client = Injector.Resolve<WebApiClient>();
        client.Cookie.Value = SessionCookie;
        client.CurrentSecurityLevel.Value = SecurityLevel.Confirmed;
        ConnectLoopback.MakeReachable();
        var attempts = 0;
        // The route runs on a pool thread, so the count uses Interlocked. The first attempt gets
        // 503 and the second gets 200, giving attempts == 2.
        ConnectLoopback.Routes["api/File/DownloadFile"] = _ => Interlocked.Increment(ref attempts) == 1
            ? (503, new byte[0], null)
            : (200, ConnectLoopback.Serialize(new FileDTOD { FileName = "a.txt", Content = new byte[] { 1, 2, 3 } }), null);

        FileDTOD? file = null;
        Injector.Resolve<FileWebService>().DownloadFile(Guid.NewGuid()).Subscribe(x => file = x);
        TestEnvironment.RunFramesUntil(() => file != null, 15000);
        Assert.Equal(2, attempts);
        Assert.Equal(new byte[] { 1, 2, 3 }, file.Value.Content);

        ConnectLoopback.Routes["api/File/UploadFile"] = _ => (500, new byte[0], null);
        // Requests persists across tests, so the count is taken relative to what was already
        // recorded.
        var uploadsBefore = ConnectLoopback.RequestsTo("api/File/UploadFile").Count;
        var gotValue = false;
        Exception error = null;
        Injector.Resolve<FileWebService>().UploadFile(new FileDTOU { FileID = Guid.NewGuid(), FileName = "b.txt", Content = new byte[1] })
            .Subscribe(_ => gotValue = true, e => error = e);
        TestEnvironment.RunFramesUntil(() => error != null);
        Assert.False(gotValue);
        Assert.Equal(System.Net.HttpStatusCode.InternalServerError, Assert.IsType<WWWErrorException>(error).StatusCode);
        // Exactly one more request shows that the 500 was not retried.
        Assert.Equal(uploadsBefore + 1, ConnectLoopback.RequestsTo("api/File/UploadFile").Count);
    }
}
