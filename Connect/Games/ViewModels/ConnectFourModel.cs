/*
 * View model for the Connect Four screen that passes through what a ConnectFourActor exposes. That
 * covers the read-only board, turn and hover state, event streams for dropped chips, wins and
 * board teardown, and commands for hovering, clicking columns, tearing down and restarting. It
 * holds no logic of its own, and the nested Builder copies each actor member to the matching
 * constructor parameter one for one.
 */
using System.Collections.Generic;
using Connect.GUISupport;
using Connect.Games.Internal.Actors;
using Connect.Games.Types;
using UniRx;

namespace Connect.Games.ViewModels
{
    public class ConnectFourModel : ViewModel
    {
        /// <summary>
        /// Read-only view of the board, so callers cannot place chips through it.
        /// </summary>
        public IReadOnlyBoard2<ConnectFourGameLogic.Player> Board { get; }
        public IReadOnlyReactiveProperty<bool> ItsMyTurn { get; }
        public IReadOnlyReactiveProperty<int> ChipHoverPosition { get; }

        public IObservable<Index2> OnChipDropped { get; }
        public IObservable<WinInfo> OnWin { get; }
        public IObservable<Unit> OnTeardownBoard { get; }

        public ReactiveCommand<int> HoverOverColumnCommand { get; }
        public ReactiveCommand<int> ClickOnColumnCommand { get; }
        public ReactiveCommand TeardownBoardCommand { get; }
        public ReactiveCommand RestartGameCommand { get; }
        
        public ConnectFourModel(
            IReadOnlyBoard2<ConnectFourGameLogic.Player> board, 
            IReadOnlyReactiveProperty<bool> itsMyTurn,
            IReadOnlyReactiveProperty<int> chipHoverPosition, 
            IObservable<Index2> onChipDropped,
            IObservable<WinInfo> onWin,
            IObservable<Unit> onTeardownBoard,
            ReactiveCommand<int> hoverOverColumnCommand,
            ReactiveCommand<int> clickOnColumnCommand,
            ReactiveCommand teardownBoardCommand,
            ReactiveCommand restartGameCommand)
        {
            Board = board;
            ItsMyTurn = itsMyTurn;
            ChipHoverPosition = chipHoverPosition;
            OnChipDropped = onChipDropped;
            OnWin = onWin;
            OnTeardownBoard = onTeardownBoard;
            HoverOverColumnCommand = hoverOverColumnCommand;
            ClickOnColumnCommand = clickOnColumnCommand;
            TeardownBoardCommand = teardownBoardCommand;
            RestartGameCommand = restartGameCommand;
        }

        /// <summary>
        /// Payload of OnWin: LocalPlayerWon tells which side won, and WinningIndices lists the
        /// winning cells.
        /// </summary>
        public struct WinInfo
        {
            public bool LocalPlayerWon;
            public IList<Index2> WinningIndices;
        }

        /// <summary>
        /// Argument order must follow the constructor's parameter list, since several neighbours
        /// share a type (two ReactiveCommand&lt;int&gt; and two ReactiveCommand members), and
        /// swapping them would still compile.
        /// </summary>
        internal class Builder
        {
            public ConnectFourModel Build(ConnectFourActor actor)
            {
                return new ConnectFourModel(
                    actor.Board,
                    actor.ItsMyTurn,
                    actor.ChipHoverPosition,
                    actor.OnChipDropped,
                    actor.OnWin,
                    actor.OnTeardownBoard,
                    actor.HoverOverColumnCommand,
                    actor.ClickOnColumnCommand,
                    actor.TeardownBoardCommand,
                    actor.RestartGameCommand);
            }
        }
    }
}
