/*
 * Links the Connect Four actor to the play lifecycle. SpawnActor creates and records one
 * ConnectFourActor per play ID, and Start later finds that actor by the play's ID. Only the client
 * that sent the original request runs the match setup in Start: it picks who moves first, sends
 * GameStarted to both players' actors, and watches for the first win to report the result to both
 * PlaySystem actors. Stop sends GameStopped to both actors of the play.
 */
using System;
using System.Collections.Generic;
using Connect.Actors;
using Connect.Games.Internal.Actors;
using Connect.Persistence.Entities;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Games;
using Connect.Shared.ProtoMessages.Games.ConnectFour;
using UniRx;
using Zenject;

namespace Connect.Games.Internal.Games
{
    internal class ConnectFourGame : Types.IGame
    {
        public Guid ItemDefinitionID { get; } = new Guid("91f91122-7141-11e7-8cf7-a6006ad3dba0");

        public string GameName { get; } = "ConnectFour";

        #region Injections
        [Inject]
        private Connect.User.Service.IUserService UserService;
        #endregion

        #region State and Initialization
        /// <summary>
        /// Keyed by play ID; Start reads it, so the actor must have been spawned on this client
        /// first.
        /// </summary>
        private readonly Dictionary<Guid, Actor.Spawned<ConnectFourActor>> _actors =
            new Dictionary<Guid, Actor.Spawned<ConnectFourActor>>();

        public ConnectFourGame()
        {
        }
        #endregion

        #region IGame
        /// <summary>
        /// Replaces any actor already stored under the same play ID.
        /// </summary>
        public PID SpawnActor(Guid playID)
        {
            var actor = Actor.Spawn<ConnectFourActor>();
            _actors[playID] = actor;
            return actor.PID;
        }

        public void Start(Play play)
        {
            // Indexing throws KeyNotFoundException if no actor was spawned for this play on this
            // client.
            var actor = _actors[play.PlayID].Instance;
            actor.Play = play;

            // We want only one actor to control the game
            if (play.SenderUserID == UserService.LocalUserID)
            {
                // Take(1) reports only the first win this subscription sees. Each call to Start
                // adds a new subscription.
                actor.OnWin.Take(1).Subscribe(winInfo =>
                {
                    // This branch runs only on the sender's client, so "local player" means the
                    // sender here.
                    var winnerUserID =
                        winInfo.LocalPlayerWon ? play.SenderUserID : play.ReceiverUserID;

                    var finishPlayRequest = new PlayRequestFinished
                    {
                        PlayId = play.PlayID.ToUUID(),
                        WinnerUserId = winnerUserID.ToUUID()
                    };

                    PID.User(play.SenderUserID, "PlaySystem").Tell(finishPlayRequest);
                    PID.User(play.ReceiverUserID, "PlaySystem").Tell(finishPlayRequest);
                });

                // One coin flip. The receiver gets the negated value, so exactly one player moves
                // first.
                var senderBegins = Utilities.Random.Chance(.5);

                var sender = PID.User(play.SenderUserID, play.SenderActorID);
                var receiver = PID.User(play.ReceiverUserID, play.ReceiverActorID);

                sender.Tell(new GameStarted
                {
                    Opponent = receiver,
                    ItsMyTurn = senderBegins
                });

                receiver.Tell(new GameStarted
                {
                    Opponent = sender,
                    ItsMyTurn = !senderBegins
                });
            }
        }

        /// <summary>
        /// Not limited to the sender: any client that calls this sends GameStopped to both actors.
        /// </summary>
        public void Stop(Play play)
        {
            var sender = PID.User(play.SenderUserID, play.SenderActorID);
            var receiver = PID.User(play.ReceiverUserID, play.ReceiverActorID);

            sender.Tell(new GameStopped());
            receiver.Tell(new GameStopped());
        }
        #endregion
    }
}
