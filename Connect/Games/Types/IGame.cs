/*
 * Game type contract: spawns an actor for a play ID and starts or stops a Play.
 */
using System;
using Connect.Persistence.Entities;
using Connect.Shared.ProtoMessages;

namespace Connect.Games.Types
{
    public interface IGame
    {
        Guid ItemDefinitionID { get; }
        string GameName { get; }

        PID SpawnActor(Guid playID);

        void Start(Play play);

        void Stop(Play play);
    }
}
