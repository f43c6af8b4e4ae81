// Stand-in of the Connect game server, written for this project (a game's server is not rebuilt): the WebSocket on "/"
// that carries one RemotingMessage per binary frame, relays frames between logged-in users and answers the server actors.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Connect.Shared.ProtoMessages.Crypto;
using Connect.Shared.ProtoMessages.Profile;
using Google.Protobuf;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace ConnectServer
{
    /// <summary>A socket is accepted for the cookie of a confirmed session (one per user, the newest wins). A frame to
    /// user:{id} goes on unchanged; while that user is offline, frames for its named actors wait in order and frames for
    /// numbered (request, game) actors are dropped, since the client throws on actor ids it has not registered. Any other
    /// address is a server actor, named by the receiver id; a reply goes to the request's sender.</summary>
    partial class ActorHub
    {
        static readonly string[] NamedActors = { "ChatSystem", "ContactSystem", "CryptoSystem", "PlaySystem" };
        static readonly TimeSpan OpenDelay = TimeSpan.FromSeconds(1);

        readonly ServerState _state;
        readonly Dictionary<Guid, Channel<byte[]>> _online = new Dictionary<Guid, Channel<byte[]>>();
        readonly Dictionary<Guid, Queue<byte[]>> _waiting = new Dictionary<Guid, Queue<byte[]>>();

        public ActorHub(ServerState state)
        {
            _state = state;
        }

        public async Task Accept(HttpContext context)
        {
            User user;
            lock (_state)
                user = _state.SessionOf(context.Request.Headers.Cookie) is Session { Confirmed: true } session ? session.User : null;
            if (user == null)
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }

            var stopping = context.RequestServices.GetRequiredService<IHostApplicationLifetime>().ApplicationStopping;
            using var cancel = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted, stopping);
            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            var outgoing = Channel.CreateUnbounded<byte[]>();
            lock (_state)
            {
                if (_online.TryGetValue(user.ID, out var previous)) previous.Writer.TryComplete();
                _online[user.ID] = outgoing;
                if (_waiting.Remove(user.ID, out var waiting))
                    foreach (var frame in waiting) outgoing.Writer.TryWrite(frame);
            }
            OnlineStatusChanged(user);
            _state.Console.WriteLine("User {0} ({1}) connected", user.ID, user.Name);

            var sending = Send(socket, outgoing.Reader, cancel.Token);
            try
            {
                await Receive(user, socket, cancel.Token);
            }
            catch (Exception e) when (e is WebSocketException || e is OperationCanceledException)
            {
            }
            finally
            {
                lock (_state)
                    if (_online.TryGetValue(user.ID, out var current) && current == outgoing) _online.Remove(user.ID);
                outgoing.Writer.TryComplete();
                OnlineStatusChanged(user);
                _state.Console.WriteLine("User {0} ({1}) disconnected", user.ID, user.Name);
            }
            try { await sending; } catch (Exception e) when (e is WebSocketException || e is OperationCanceledException) { }
        }

        /// <summary>Holds the frames of a fresh connection for a second: the client's WebSocketSharp hands a frame that arrives
        /// before its open handshake has finished (the client sends its queued frames in OnOpen) to Delegate.BeginInvoke,
        /// which .NET does not support, and then receives nothing more.</summary>
        static async Task Send(WebSocket socket, ChannelReader<byte[]> frames, CancellationToken cancel)
        {
            await Task.Delay(OpenDelay, cancel);
            await foreach (var frame in frames.ReadAllAsync(cancel))
                await socket.SendAsync(frame, WebSocketMessageType.Binary, true, cancel);
        }

        async Task Receive(User user, WebSocket socket, CancellationToken cancel)
        {
            var buffer = new byte[64 * 1024];
            var message = new MemoryStream();
            while (true)
            {
                var result = await socket.ReceiveAsync(buffer, cancel);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, cancel);
                    return;
                }
                message.Write(buffer, 0, result.Count);
                if (!result.EndOfMessage) continue;
                if (result.MessageType == WebSocketMessageType.Binary)
                    Handle(user, message.ToArray());
                message.SetLength(0);
            }
        }

        void Handle(User from, byte[] frame)
        {
            RemotingMessage remoting;
            IMessage message;
            try
            {
                remoting = RemotingMessage.Parser.ParseFrom(frame);
                if (remoting.Receiver == null || remoting.Message == null)
                {
                    _state.Console.WriteLine("Frame from {0} without receiver or message", from.ID);
                    return;
                }
                if (remoting.Receiver.Address.StartsWith("user:"))
                {
                    if (remoting.Message.TypeName == ChatMessage.Descriptor.FullName && (frame = ChatMessageReachedServer(from, remoting)) == null) return;
                    Relay(from, remoting.Receiver, remoting.Message.TypeName, frame);
                    return;
                }
                message = Any.Unpack(remoting.Message);
            }
            catch (Exception e) when (e is InvalidProtocolBufferException || e is KeyNotFoundException)
            {
                _state.Console.WriteLine("Unreadable frame from {0}: {1}", from.ID, e.Message);
                return;
            }
            var server = remoting.Receiver;

            IMessage reply = null;
            lock (_state)
            {
                if (server.Id == "SessionSystem" && message is SetLocale setLocale)
                {
                    from.Locale = setLocale.Locale;
                    _state.Console.WriteLine("SessionSystem: user {0} ({1}) uses locale {2}", from.ID, from.Name, from.Locale);
                }
                else if (server.Id == "CryptoSystem" && message is RSAPublicKeyRestoreRequest request)
                    reply = RestorePublicKeys(from, request);
                else if (server.Id == "ContactSystem")
                    reply = ContactSystem(from, message);
                else if (server.Id == "VideoSystem" && message is Connect.Shared.ProtoMessages.Videos.GetVideoInfosRequest)
                    reply = GetVideoInfos(from);
                else if (server.Id == "ItemSystem")
                    reply = ItemSystem(from, message);
                else if (server.Id == "ProfileSystem")
                    reply = ProfileSystem(from, message);
                else if (server.Id == "PlaySystem")
                    reply = PlaySystem(from, message);
                else if (server.Id == "UserActivityStatisticSystem")
                    reply = UserActivityStatisticSystem(from, message);
                else
                    _state.Console.WriteLine("No server actor answers {0} to {1}", message.Descriptor.FullName, server.Id);
            }

            if (reply != null && remoting.Sender != null)
                Deliver(from.ID, new RemotingMessage { Sender = server, Receiver = remoting.Sender, Message = Any.Pack(reply) }.ToByteArray());
        }

        /// <summary>The account public keys of the users asked for, each at its newest version: all for version -1, else only
        /// those whose version differs from the one the client holds. Users without a key are left out.</summary>
        RSAPublicKeyRestoreResponse RestorePublicKeys(User from, RSAPublicKeyRestoreRequest request)
        {
            var response = new RSAPublicKeyRestoreResponse();
            foreach (var wanted in request.Users)
            {
                var id = wanted.UserId.ToGuid();
                var user = _state.Users.FirstOrDefault(u => u.ID == id && u.PublicKey != null);
                if (user == null || wanted.Version == user.PublicKeyVersion) continue;
                response.Users.Add(new RSAPublicKeyRestoreResponse.Types.User
                {
                    UserId = wanted.UserId,
                    Key = ByteString.CopyFrom(user.PublicKey),
                    Version = user.PublicKeyVersion,
                });
            }
            _state.Console.WriteLine("CryptoSystem: {0} of {1} public keys for user {2}", response.Users.Count, request.Users.Count, from.ID);
            return response;
        }

        void Relay(User from, PID receiver, string typeName, byte[] frame)
        {
            lock (_state)
            {
                var to = Guid.TryParse(receiver.Address.Substring("user:".Length), out var id)
                    ? _state.Users.FirstOrDefault(u => u.ID == id && u.Activated)
                    : null;
                string outcome;
                if (to == null)
                    outcome = "dropped, no such user";
                else if (_online.ContainsKey(to.ID))
                    outcome = Deliver(to.ID, frame) ? "relayed" : "dropped";
                else if (NamedActors.Contains(receiver.Id))
                {
                    if (!_waiting.TryGetValue(to.ID, out var queue)) _waiting[to.ID] = queue = new Queue<byte[]>();
                    queue.Enqueue(frame);
                    outcome = "kept until the receiver connects";
                }
                else
                    outcome = "dropped, receiver offline";
                _state.Console.WriteLine("{0} from {1} to {2}/{3}: {4}", typeName, from.ID, receiver.Address, receiver.Id, outcome);
            }
        }

        bool Deliver(Guid userID, byte[] frame)
        {
            lock (_state)
                return _online.TryGetValue(userID, out var channel) && channel.Writer.TryWrite(frame);
        }
    }
}
