// Stand-in of the Connect game server, written for this project (a game's server is not rebuilt): the server's part in a
// chat message between users, whose payload it cannot read (the clients encrypt it with their own keys).
using System;
using System.Collections.Generic;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Chat;
using Google.Protobuf;

namespace ConnectServer
{
    partial class ActorHub
    {
        /// <summary>When each chat message, by id, first reached the server.</summary>
        readonly Dictionary<Guid, DateTime> _chatMessagesReachedServer = new Dictionary<Guid, DateTime>();

        /// <summary>Tells the sender's ChatSystem that the message reached the server and returns the frame to relay, with the
        /// time it reached the server; a message seen before (a client resends those it has no such event for) is told again
        /// and not relayed: null.</summary>
        byte[] ChatMessageReachedServer(User from, RemotingMessage remoting)
        {
            var message = (ChatMessage) Any.Unpack(remoting.Message);
            var id = message.Id.ToGuid();
            bool first;
            DateTime reached;
            lock (_state)
            {
                first = !_chatMessagesReachedServer.TryGetValue(id, out reached);
                if (first) _chatMessagesReachedServer[id] = reached = DateTime.UtcNow;
            }
            var sender = remoting.Sender ?? PID.User(from.ID, "ChatSystem");
            var reachedServer = new ChatMessageEvent { MessageId = message.Id, EventType = ChatMessageEventType.ReachedServer, Time = reached };
            Deliver(from.ID, new RemotingMessage { Sender = PID.Server("ChatSystem"), Receiver = sender, Message = Any.Pack(reachedServer) }.ToByteArray());
            if (!first)
            {
                _state.Console.WriteLine("ChatMessage {0} from {1} seen before: not relayed again", id, from.ID);
                return null;
            }
            message.TimeReachedServer = reached;
            remoting.Message = Any.Pack(message);
            return remoting.ToByteArray();
        }
    }
}
