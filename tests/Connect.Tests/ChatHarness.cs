using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography;
using Connect.Common.Interfaces;
using Connect.Crypto;
using Connect.Crypto.Internal;
using Connect.DependencyInjection;
using Connect.ServerProxy._Generated.DTOs;
using Connect.ServerProxy._Generated.Enums;
using Connect.ServerProxy._Generated.WebServices;
using Connect.ServerProxy.Internal;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Connect.Shared.ProtoMessages.Crypto;
using Google.Protobuf;
using ProtoBuf;
using UniRx;
using static Connect.ServerProxy._Generated.WebServices.AccountWebService;

namespace Connect.Tests;

/// <summary>While ForwardPort is set, the loopback server passes every request and the actor WebSocket on to the stand-in
/// Connect server on that port, so the client's Router (whose socket address is fixed when it is built) reaches it.</summary>
static partial class ConnectLoopback
{
    /// <summary>
    /// 0 means requests are not forwarded.
    /// </summary>
    public static int ForwardPort;
    /// <summary>
    /// Only the latest accepted socket is kept, and DropSocket closes that one.
    /// </summary>
    static WebSocket accepted;
    static readonly HttpClient Http = new();

    /// <summary>Drops the client's socket connection, as a network failure would.</summary>
    public static void DropSocket()
    {
        // Closing the output ends the pumps and so both sockets. Wait wraps errors in an
        // AggregateException, hence the InnerException check. A socket that is already closed or
        // disposed is ignored, so dropping twice is harmless.
        try { accepted?.CloseOutputAsync(WebSocketCloseStatus.EndpointUnavailable, null, CancellationToken.None).Wait(); }
        catch (Exception e) when (e.InnerException is WebSocketException || e.InnerException is ObjectDisposedException) { }
    }

    /// <summary>Forwards from now on (0: no longer) and drops the client's socket, which reconnects through the new path.</summary>
    public static void ForwardTo(int port)
    {
        ForwardPort = port;
        // The client's socket address is fixed, so only a reconnect goes through the new target.
        DropSocket();
    }

    static async Task Forward(HttpListenerContext context)
    {
        // Only the host and port change; the path and query are kept.
        var target = $"http://127.0.0.1:{ForwardPort}{context.Request.Url.PathAndQuery}";
        if (context.Request.IsWebSocketRequest)
        {
            // The upstream connects before the client's socket is accepted, so a refused upstream
            // gives the client 401 instead of a socket that closes at once.
            var upstream = new ClientWebSocket();
            // the session of the client's latest login (WebSocketSharp takes a new cookie only while its socket is closed)
            upstream.Options.SetRequestHeader("Cookie", Injector.Resolve<WebApiClient>().Cookie.Value ?? "");
            // Replaces "http" with "ws" in the target.
            try { await upstream.ConnectAsync(new Uri("ws" + target.Substring(4)), CancellationToken.None); }
            catch (WebSocketException) { context.Response.StatusCode = 401; context.Response.Close(); return; }
            var socket = accepted = (await context.AcceptWebSocketAsync(null)).WebSocket;
            // Whichever direction ends first ends both. Aborting the sockets makes the other pump
            // exit through its caught exception.
            await Task.WhenAny(Pump(socket, upstream), Pump(upstream, socket));
            socket.Abort();
            upstream.Abort();
            return;
        }
        var request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), target);
        var body = new MemoryStream();
        context.Request.InputStream.CopyTo(body);
        request.Content = new ByteArrayContent(body.ToArray());
        // Cookie is the only request header passed on.
        if (context.Request.Headers["Cookie"] is string cookie) request.Headers.TryAddWithoutValidation("Cookie", cookie);
        using var response = await Http.SendAsync(request);
        context.Response.StatusCode = (int) response.StatusCode;
        // Only these two response headers are copied back, and only their first values.
        foreach (var header in new[] { "SET-COOKIE", "SECURITYLEVEL" })
            if (response.Headers.TryGetValues(header, out var values)) context.Response.Headers[header] = values.First();
        var reply = await response.Content.ReadAsByteArrayAsync();
        // The length is set before writing, so the whole reply goes out in one known-length body.
        context.Response.ContentLength64 = reply.Length;
        context.Response.OutputStream.Write(reply, 0, reply.Length);
        context.Response.Close();
    }

    static async Task Pump(WebSocket from, WebSocket to)
    {
        // Parts of a larger message are passed on with their EndOfMessage flag, so the other end
        // reassembles them.
        var buffer = new byte[65536];
        try
        {
            while (true)
            {
                var result = await from.ReceiveAsync(buffer, CancellationToken.None);
                // A close ends this direction without passing the close on.
                if (result.MessageType == WebSocketMessageType.Close) return;
                await to.SendAsync(new ArraySegment<byte>(buffer, 0, result.Count), result.MessageType, result.EndOfMessage, CancellationToken.None);
            }
        }
        catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException) { }
    }
}

/// <summary>
/// The client in this process as the program joins it, logged in as one registered user of a stand-in server that stays up
/// for the whole run: registration through the client's web services, then the program's post-login step (every login
/// listener, every post-login initializer), on the actor thread. Each test forwards the loopback server to it while it runs.
/// </summary>
static class ChatClient
{
    public static ServerUnderTest Server;
    public static Guid UserID;
    static Guid sessionID;

    /// <summary>Runs the body on the actor thread with this client logged in to the server and its socket connected.</summary>
    public static void Run(Action body)
    {
        ActorThread.Run(() =>
        {
            TestEnvironment.StartBackgroundWorker();
            ConnectLoopback.MakeReachable();
            // Only the first call creates the server and registers. Later calls log in again with
            // the saved session, since the server stays up for the run.
            var first = Server == null;
            Server ??= new ServerUnderTest();
            ConnectLoopback.ForwardTo(Server.Port);
            try
            {
                if (first) Register();
                else LogIn();
                // Being online on the server means the client's socket reached it through the
                // forward.
                TestEnvironment.RunFramesUntil(() => Server.IsOnline(UserID), 20000);
                body();
            }
            finally
            {
                // Forwarding is switched off even if the body fails, so later tests do not reach
                // this server.
                ConnectLoopback.ForwardTo(0);
            }
        });
    }

    static T Await<T>(IObservable<T> source)
    {
        var result = default(T);
        var done = false;
        // Each value overwrites the result; the value returned is the latest one seen once a frame
        // finds done set.
        source.Subscribe(x => { result = x; done = true; });
        TestEnvironment.RunFramesUntil(() => done, 20000);
        return result;
    }

    static void Register()
    {
        Injector.Resolve<WebApiClient>().CurrentSecurityLevel.Value = SecurityLevel.None;
        // ??= keeps a branch that was already set.
        Connect.UnityBridge.Context.BuildConfiguration.GitBranch ??= "master"; // as the player's start hands it (asset bundle paths)
        BindProviders();
        // Only initializes when no translator is set, so one installed earlier stays.
        if (Connect.Translation.Translator.Provider == null) Connect.TranslationImpl.JsonTranslator.Initialize();
        var key = Await(Injector.Resolve<ICryptoService>().GetAccountPublicKey());
        var address = "me-" + Guid.NewGuid().ToString("N") + "@example.org";
        var created = Await(Injector.Resolve<AccountWebService>().CreateAccount(
            new AccountInfo { EmailAddress = address, PhoneNumber = "", PublicKey = key }, new DeviceInfo { Identifier = "tests" }));
        Await(Injector.Resolve<SessionWebService>().ActivateSession(Server.ActivationCodeFor(address)));
        UserID = created.UserID;
        sessionID = created.SessionID;
        // Login listeners run before post-login initializers, as in the program's post-login step.
        Injector.ResolveAll<IAccountLoginListener>().ToList().ForEach(x => x.OnLogin(UserID));
        Injector.ResolveAll<IInitializePostLogin>().ToList().ForEach(x => x.Initialize());
    }

    /// <summary>The scene's providers, as the player hands them in (a test that binds its own keeps it).</summary>
    public static void BindProviders()
    {
        // Every player type whose name ends in Provider, registered under each of its interfaces.
        foreach (var provider in System.Reflection.Assembly.Load("Player").GetTypes().Where(t => t.Name.EndsWith("Provider")))
        {
            var instance = Activator.CreateInstance(provider, true);
            foreach (var contract in provider.GetInterfaces())
                typeof(ChatClient).GetMethod(nameof(Provide), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                    .MakeGenericMethod(contract).Invoke(null, new[] { instance });
        }
    }

    static void Provide<T>(object instance) where T : class
    {
        // Registers only if nothing is bound yet, so a binding made by a test wins.
        if (!Injector.ResolveAll<T>().Any()) Injector.RegisterInstance((T) instance);
    }

    /// <summary>Logs in again (another test may have set another cookie and local address meanwhile).</summary>
    static void LogIn()
    {
        Injector.Resolve<WebApiClient>().CurrentSecurityLevel.Value = SecurityLevel.None;
        Xunit.Assert.True(Await(Injector.Resolve<SessionWebService>().Login(sessionID)));
        // Only ActorService is told, which gives actors the user address again without rerunning
        // the other listeners.
        Injector.ResolveAll<IAccountLoginListener>().First(l => l.GetType().Name == "ActorService").OnLogin(UserID);
    }
}

/// <summary>Another user of the server, at the protocol level: registered over HTTP with its own account key, one WebSocket
/// that records what arrives, and the client's own key exchange and payload encryption (021's Crypto) for its side.</summary>
sealed class Peer : IDisposable
{
    /// <summary>
    /// Puts the argument in field 1, the shape in which Post serializes the CreateAccount input.
    /// </summary>
    [ProtoContract] struct CreateAccountInput { [ProtoMember(1)] public AccountInfo accountInfo; }

    /// <summary>
    /// The client's crypto class is internal and called by reflection, so the peer encrypts exactly
    /// as the client does.
    /// </summary>
    static readonly Type Crypto = typeof(RSAKeyFormatter).Assembly.GetType("Connect.Crypto.Internal.Crypto", true);
    static object Call(string method, params object[] args) => Crypto.GetMethod(method).Invoke(null, args);

    readonly ServerUnderTest server;
    readonly HttpClient http = new();
    readonly byte[] privateKey;
    /// <summary>
    /// One AES key per peer, used for every message it sends.
    /// </summary>
    readonly byte[] aesKey = (byte[]) Call("CreateAESKey");
    readonly Dictionary<Guid, byte[]> receivedKeys = new();
    readonly Dictionary<Guid, IMessage> opened = new();
    ClientWebSocket socket;
    string cookie;
    public readonly Guid ID;
    public readonly List<RemotingMessage> Received = new();

    public Peer(ServerUnderTest server)
    {
        this.server = server;
        using var rsa = new RSACryptoServiceProvider();
        privateKey = rsa.ExportParameters(true).ToBytes();
        var address = "peer-" + Guid.NewGuid().ToString("N") + "@example.org";
        var created = Post<CreateAccountInput, CreateAccountResult>("Account/CreateAccount",
            new CreateAccountInput { accountInfo = new AccountInfo { EmailAddress = address, PhoneNumber = "", PublicKey = rsa.ExportParameters(false).ToBytes() } });
        ID = created.UserID;
        Post<string, SessionActivationResult>("Session/ActivateSession", server.ActivationCodeFor(address));
        Connect();
    }

    TOut Post<TIn, TOut>(string route, TIn input)
    {
        var body = new MemoryStream();
        // Every request body starts with a 0xFF byte, followed by the protobuf-serialized input.
        body.WriteByte(0xFF);
        Serializer.Serialize(body, input);
        var request = new HttpRequestMessage(HttpMethod.Post, $"http://127.0.0.1:{server.Port}/api/{route}") { Content = new ByteArrayContent(body.ToArray()) };
        if (cookie != null) request.Headers.TryAddWithoutValidation("Cookie", cookie);
        using var response = http.Send(request);
        response.EnsureSuccessStatusCode();
        // Keeps the latest session cookie. Connect sends it in the socket handshake.
        if (response.Headers.TryGetValues("SET-COOKIE", out var cookies)) cookie = cookies.First();
        return Serializer.Deserialize<TOut>(response.Content.ReadAsStream());
    }

    /// <summary>Opens the peer's socket; what arrives is recorded in order.</summary>
    public void Connect()
    {
        socket = new ClientWebSocket();
        socket.Options.SetRequestHeader("Cookie", cookie);
        socket.ConnectAsync(new Uri($"ws://127.0.0.1:{server.Port}/"), CancellationToken.None).Wait();
        // The loop holds this socket, so a later Connect that replaces the field does not make
        // this loop read the new socket.
        var current = socket;
        Task.Run(async () =>
        {
            var buffer = new byte[65536];
            var frame = new MemoryStream();
            try
            {
                while (true)
                {
                    var result = await current.ReceiveAsync(buffer, CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close) return;
                    frame.Write(buffer, 0, result.Count);
                    // Message fragments build up in frame until the end of the message.
                    if (!result.EndOfMessage) continue;
                    var remoting = RemotingMessage.Parser.ParseFrom(frame.ToArray());
                    frame.SetLength(0);
                    var message = Any.Unpack(remoting.Message);
                    // A key replaces any earlier key from that sender. Chat messages after it are
                    // decrypted with it.
                    if (message is AESKey key)
                        receivedKeys[key.SenderUserId.ToGuid()] = (byte[]) Call("DecryptAsymmetric", key.EncryptedKey.ToByteArray(), privateKey);
                    lock (Received)
                    {
                        Received.Add(remoting);
                        // Decrypted on arrival with the key current at that time, so a later key
                        // does not change what Open returns.
                        if (message is ChatMessage chat) opened[chat.Id.ToGuid()] = Decrypt(chat);
                    }
                }
            }
            catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException) { }
        });
        // Returns only once the server reports the peer online.
        TestEnvironment.WaitUntil(() => server.IsOnline(ID));
    }

    public void Disconnect()
    {
        socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).Wait();
        TestEnvironment.WaitUntil(() => !server.IsOnline(ID));
    }

    /// <summary>A file uploaded to the server, once it is there (the server answers 404 until then).</summary>
    public FileDTOD Download(Guid fileID)
    {
        FileDTOD file = default;
        TestEnvironment.RunFramesUntil(() =>
        {
            // A 404 makes EnsureSuccessStatusCode throw, and the download is retried on the next
            // frame.
            try { file = Post<Guid, FileDTOD>("File/DownloadFile", fileID); return true; }
            catch (HttpRequestException) { return false; }
        });
        return file;
    }

    public void Send(PID receiver, IMessage message, PID sender = null) =>
        socket.SendAsync(new RemotingMessage { Sender = sender, Receiver = receiver, Message = Any.Pack(message) }.ToByteArray(),
            WebSocketMessageType.Binary, true, CancellationToken.None).Wait();

    /// <summary>The messages of a type that have arrived, in order.</summary>
    public List<T> All<T>() where T : IMessage
    {
        lock (Received) return Received.Select(r => Any.Unpack(r.Message)).OfType<T>().ToList();
    }

    /// <summary>Runs the client's frames until a message of the type (that matches) has arrived here.</summary>
    public T WaitFor<T>(Func<T, bool> match = null) where T : IMessage
    {
        T found = default;
        // The assignment inside the condition keeps the match that ended the wait.
        TestEnvironment.RunFramesUntil(() => (found = All<T>().FirstOrDefault(m => match == null || match(m))) != null, 20000);
        return found;
    }

    /// <summary>The payload of a chat message from the user, as decrypted when it arrived with the latest AES key that user
    /// had sent (as a client keeps it); null if it could not be.</summary>
    public IMessage Open(ChatMessage message)
    {
        // Throws KeyNotFoundException if the message has not arrived yet.
        lock (Received) return opened[message.Id.ToGuid()];
    }

    IMessage Decrypt(ChatMessage message)
    {
        var payload = Any.Unpack(message.Payload);
        if (payload is not ChatMessagePayloadEncrypted encrypted) return payload;
        // Returns null when the sender sent no key or the decryption fails.
        try { return Any.Unpack((Any) Any.Deserialize((byte[]) Call("DecryptSymmetric", encrypted, receivedKeys[message.Sender.ToGuid()]))); }
        catch (Exception e) when (e is KeyNotFoundException || e.InnerException is CryptographicException) { return null; }
    }

    /// <summary>Sends the user a chat message as a client does: its AES key (RSA-encrypted with the user's account key) first,
    /// then the payload encrypted with it.</summary>
    public ChatMessage SendChat(Guid to, byte[] theirAccountKey, IMessage payload)
    {
        // The key goes first on the same socket, so the receiver has it before the message
        // arrives.
        Send(PID.User(to, "CryptoSystem"), new AESKey { SenderUserId = ID.ToUUID(), EncryptedKey = ByteString.CopyFrom((byte[]) Call("EncryptAsymmetric", aesKey, theirAccountKey)) });
        var message = new ChatMessage
        {
            Id = Guid.NewGuid().ToUUID(), Sender = ID.ToUUID(), Receiver = to.ToUUID(), TimeSent = DateTime.UtcNow,
            Payload = Any.Pack((ChatMessagePayloadEncrypted) Call("EncryptSymmetric", Any.Serialize(Any.Pack(payload)), aesKey)),
        };
        // The sender is the peer's ChatSystem, so replies are routed back here.
        Send(PID.User(to, "ChatSystem"), message, PID.User(ID, "ChatSystem"));
        return message;
    }

    public void Dispose()
    {
        socket?.Abort();
        http.Dispose();
    }
}
