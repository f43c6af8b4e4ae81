/*
 * Keeps this client's record of plays and the state machine for requests and plays, as an actor
 * named "PlaySystem" that both clients send play messages to. Play IDs move between a pending list
 * and ActivePlay. AddRequest makes a play pending after cancelling all others. StartPlay moves a
 * pending play into ActivePlay and cancels the rest. FinishPlay clears ActivePlay and puts the ID
 * back into pending. CancelRequest either removes a pending ID or finishes a running play as a
 * draw. Each transition also writes the Play's Condition through _plays, whose changes
 * GetPlayWithUpdates merges with the stored record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.Actors;
using Connect.Games.Types;
using Connect.Logging;
using Connect.Persistence;
using Connect.Persistence.Entities;
using Connect.Persistence.Types;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Games;
using Connect.User.Service;
using Connect.Utilities;
using Connect.Utilities.Assertions;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;
using Zenject;
using Assert = Connect.Utilities.Assertions.Assert;

namespace Connect.Games.Internal
{
    internal class PlaySystem : IAutoSpawnActor
    {
        /// <summary>
        /// GamesService watches this to start and stop games. Non-null only between StartPlay and
        /// FinishPlay.
        /// </summary>
        public readonly ReactiveProperty<Play> ActivePlay = new ReactiveProperty<Play>();

        private readonly ObservableDbSet<Play> _plays =
            new ObservableDbSet<Play>();

        /// <summary>
        /// Plays that can still be started, including finished plays that can be restarted.
        /// </summary>
        private readonly List<Guid> _pendingRequestIDs = new List<Guid>();

        #region Write Handlers
        /// <summary>
        /// Runs on the sender. The local actor is spawned first so its ID can go in the request.
        /// AddRequest records the request here, and the same message sent to the partner's mirror
        /// is recorded there by its own AddRequest handler.
        /// </summary>
        public Guid CreatePlayRequest(IGame game, Guid partner)
        {
            var playId = Guid.NewGuid();
            var actor = game.SpawnActor(playId);

            var playRequest = new PlayRequest
            {
                PlayId = playId.ToUUID(),
                GameName = game.GameName,
                SenderUserId = UserService.LocalUserID.ToUUID(),
                ReceiverUserId = partner.ToUUID(),
                SenderGameActorId = actor.Id
            };
            AddRequest(playRequest);

            this.Mirror(partner).Tell(playRequest);

            return playId;
        }

        /// <summary>
        ///     Creates a play object from the <see cref="PlayRequest" />.
        /// </summary>
        private void AddRequest(PlayRequest r)
        {
            var playID = r.PlayId.ToGuid();
            // A duplicate request ID fails the assertion.
            Assert.That(!IsPending(playID));

            // Iterates over a copy, because CancelRequest removes items from _pendingRequestIDs;
            // changing a List during its own ForEach throws.
            _pendingRequestIDs.ToList().ForEach(pendingId => CancelRequest(pendingId, PlayCondition.InterruptedByRequest));
            _pendingRequestIDs.Add(playID);

            // ReceiverActorID stays null until AcceptRequest fills it in.
            Database.Save(new Play
            {
                PlayID = playID,
                Condition = PlayCondition.Pending,
                GameName = r.GameName,
                SenderUserID = r.SenderUserId.ToGuid(),
                SenderActorID = r.SenderGameActorId,
                ReceiverUserID = r.ReceiverUserId.ToGuid(),
                ReceiverActorID = null
            });
        }

        /// <summary>
        ///     Cancels the request with the given id. May be used for
        ///     canceling pending requests or to cancel running plays.
        /// </summary>
        private void CancelRequest(Guid id, PlayCondition byCondition)
        {
            // A running play is finished as a draw (null winner) instead of getting the cancel
            // condition.
            if(IsPlaying(id))
            {
                FinishPlay(id, null);
                return;
            }

            Assert.That(IsPending(id));
            _pendingRequestIDs.Remove(id);

            _plays.Alter(id, play => play.Condition = byCondition);
        }

        /// <summary>
        ///     If the receiver accepts the request, the game will start
        ///     and the play will be displayed on both clients.
        /// </summary>
        private void AcceptRequest(Guid playID, string actorID)
        {
            // For example a repeated accept, or an accept after a cancel: it is logged and
            // ignored.
            if(!IsPending(playID))
            {
                Log.Warning("Accepted PlayRequest {id} that is not pending", playID);
                return;
            }

            // The write callback returns null to emit nothing. Only the sender's client returns
            // the play, so only the sender sends PlayRequestStarted, to itself and to the
            // receiver's mirror, and each side runs StartPlay once.
            _plays.Write(playID, play =>
            {
                if(play.Condition != PlayCondition.Pending)
                    return null;

                play.Condition = PlayCondition.Accepted;
                play.ReceiverActorID = actorID;

                return play.SenderUserID == UserService.LocalUserID ? play : null;
            })
                  .WhereNotNull()
                  .Subscribe(play =>
                  {
                      this.Self().Tell(new PlayRequestStarted {PlayId = playID.ToUUID()});
                      this.Mirror(play.ReceiverUserID).Tell(new PlayRequestStarted {PlayId = playID.ToUUID()});
                  });
        }

        /// <summary>
        ///     Notifies the game on both clients that the play started.
        ///     Cancels all remaining pending requests.
        /// </summary>
        private void StartPlay(Guid id)
        {
            // The ID is removed first, so the cancel loop below does not cancel the play being
            // started.
            Assert.That(IsPending(id));
            _pendingRequestIDs.Remove(id);
            _pendingRequestIDs.ToList().ForEach(pendingID => CancelRequest(pendingID, PlayCondition.CanceledBySender));

            _plays.Write(id, play =>
            {
                play.Condition = PlayCondition.Started;
                return play;
            })
                  .Subscribe(play => ActivePlay.Value = play);
        }

        /// <summary>
        ///     Notifies the game that the play is over. Updates the play
        ///     statistics and provides the play as a pending request again.
        /// </summary>
        private void FinishPlay(Guid id, Guid? winningUserID)
        {
            Assert.That(IsPlaying(id));
            // Clearing ActivePlay makes GamesService call IGame.Stop.
            ActivePlay.Value = null;
            _pendingRequestIDs.Add(id);

            // Example: a null winner gives Draw with counts unchanged; the local user as winner
            // gives Won and WinCount + 1; any other user gives Lost and LoseCount + 1.
            _plays.Alter(id, play =>
            {
                if(winningUserID == null)
                    play.Condition = PlayCondition.Draw;
                else if(winningUserID == UserService.LocalUserID)
                {
                    play.Condition = PlayCondition.Won;
                    play.WinCount++;
                }
                else
                {
                    play.Condition = PlayCondition.Lost;
                    play.LoseCount++;
                }
            });
        }
        #endregion

        #region Read Handlers
        private bool IsPending(Guid id)
        {
            return _pendingRequestIDs.Contains(id);
        }

        private bool IsPlaying(Guid id)
        {
            // With no active play the left side is null, so the result is false.
            return ActivePlay.Value?.PlayID == id;
        }
        #endregion



        #region IAutoSpawnActor
        public string ActorName => "PlaySystem";

        [Inject]
        private IUserService UserService;

        public void SetupContext(IActorContext ctx)
        {
            ctx.Handle<PlayRequest>(AddRequest);
            ctx.Handle<PlayRequestCanceled>(m => CancelRequest(m.PlayId.ToGuid(), PlayCondition.CanceledBySender));
            ctx.Handle<PlayRequestRejected>(m => CancelRequest(m.PlayId.ToGuid(), PlayCondition.RejectedByReceiver));
            ctx.Handle<PlayRequestAccepted>(m => AcceptRequest(m.PlayId.ToGuid(), m.GameActorId));
            ctx.Handle<PlayRequestStarted>(m => StartPlay(m.PlayId.ToGuid()));
            // The winner ID is always converted, so this path always passes a non-null winner.
            ctx.Handle<PlayRequestFinished>(m => FinishPlay(m.PlayId.ToGuid(), m.WinnerUserId.ToGuid()));
        }
        #endregion

        public IObservable<Play> GetPlay(Guid playID)
        {
            return Database.Get<Play>(playID);
        }

        public IObservable<Play> GetPlayWithUpdates(Guid playID)
        {
            // Emits the stored record, then every later change to this play from _plays.
            return GetPlay(playID)
                .Merge(_plays.Where(play => play.PlayID == playID));
        }

        /// <summary>
        /// Runs once at injection. Every play not already Offline, CanceledBySender or
        /// RejectedByReceiver is set to Offline, e.g. Pending or Started becomes Offline and
        /// RejectedByReceiver is left as it is.
        /// </summary>
        [Inject]
        private void CancelPendingPlayRequests()
        {
            _plays.Alter(plays => plays.Where(play => 
                play.Condition != PlayCondition.Offline &&
                play.Condition != PlayCondition.CanceledBySender &&
                play.Condition != PlayCondition.RejectedByReceiver), 
                play => play.Condition = PlayCondition.Offline);
        }
    }
}
