// Stand-in of the Connect game server, written for this project (a game's server is not rebuilt): the PlaySystem actor.
// The play requests (PlayRequest, PlayRequestAccepted/Rejected/Canceled/Started/Finished) and the Connect Four messages
// go from one player's actors to the other's as user: frames, which ActorHub relays.
using System;
using System.Linq;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Games;
using Google.Protobuf;

namespace ConnectServer
{
    partial class ActorHub
    {
        static readonly Guid ConnectFourItem = ItemCatalogue.ByUnlockCode("CONNECT4").ID;

        /// <summary>IsGameAvailableRequest: whether the user asked about owns the Connect Four item.</summary>
        IMessage PlaySystem(User from, IMessage message)
        {
            if (!(message is IsGameAvailableRequest request))
            {
                _state.Console.WriteLine("No server actor answers {0} to PlaySystem", message.Descriptor.FullName);
                return null;
            }
            var id = request.UserId.ToGuid();
            var available = _state.Users.Any(u => u.ID == id && u.ItemStacks.Any(s => s.ItemDefinitionId.ToGuid() == ConnectFourItem && s.Count > 0));
            _state.Console.WriteLine("PlaySystem: user {0} asks whether user {1} has Connect Four: {2}", from.ID, id, available ? "yes" : "no");
            return new IsGameAvailableResponse { GameIsAvailable = available };
        }
    }
}
