// Stand-in of the Connect game server, written for this project (a game's server is not rebuilt): the
// UserActivityStatisticSystem server actor, which records which scenes (Home, Media) a user's client loads.
using Connect.Shared.ProtoMessages.UserActivityStatistic;
using Google.Protobuf;

namespace ConnectServer
{
    partial class ActorHub
    {
        /// <summary>ScenesStatus, told once after each login, is printed; nothing is answered.</summary>
        IMessage UserActivityStatisticSystem(User from, IMessage message)
        {
            if (message is ScenesStatus scenes)
                _state.Console.WriteLine("UserActivityStatisticSystem: user {0} loads Home {1}, Media {2}", from.ID, scenes.HomeActive, scenes.MediaActive);
            return null;
        }
    }
}
