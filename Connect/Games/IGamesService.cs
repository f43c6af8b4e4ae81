/*
 * Contract for listing playable games and handling play requests with a partner: create, accept,
 * reject, cancel or restart a Play, and watch a play's updates by its ID.
 */
using System;
using System.Collections.Generic;
using Connect.Games.Types;
using Connect.Persistence.Entities;
using UniRx;

namespace Connect.Games
{
    public interface IGamesService
    {
        IList<IGame> AvailableGames { get; }

        ReactiveCommand SendPlayRequestCommand { get; }

        Guid CreatePlayRequest(IGame game, Guid partner);

        void AcceptRequest(Play play);

        void RejectRequest(Play play);

        void CancelRequest(Play play);

        void RestartPlay(Play play);
       
        IObservable<Play> GetPlayAndUpdates(Guid playID);
    }
}
