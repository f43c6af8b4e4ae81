/*
 * Runs one client's side of a Connect Four match as an actor. UI commands are checked against the
 * local turn state, then sent as the same message to both the opponent's actor and this actor, so
 * both boards apply every move through the same Process handlers. GameStarted creates fresh game
 * logic and loads the view. ColumnPlayed updates the board and pushes drop and win events through
 * the subjects the view model binds to. GameStopped schedules the view to be cleared three seconds
 * later. SetupContext must run before any command is used, because it sets the self PID that
 * TellOpponentAndSelf sends to.
 */
using Connect.Actors;
using Connect.GUISupport;
using Connect.Persistence.Entities;
using Connect.Shared.ProtoMessages;
using Connect.Shared.ProtoMessages.Games.ConnectFour;
using Connect.UnityBridge.Provider;
using Connect.Utilities;
using UniRx;
using Zenject;
using Connect.Games.ViewModels;
using static Connect.Games.ViewModels.ConnectFourModel;
using Connect.Games.Types;
using Google.Protobuf;

namespace Connect.Games.Internal.Actors
{
    internal class ConnectFourActor : IActor
    {
        #region Handlers
        /// <summary>
        /// Routed to HoverColumn, which drops the value unless it is the local player's turn.
        /// </summary>
        public ReactiveCommand<int> HoverOverColumnCommand { get; }

        /// <summary>
        /// Routed to PlayColumn, which sends a move only on the local turn and only for a column
        /// the logic accepts.
        /// </summary>
        public ReactiveCommand<int> ClickOnColumnCommand { get; }

        /// <summary>
        /// Enabled only while _canRestart is true: after a win has been recorded and before the
        /// next GameStarted resets it.
        /// </summary>
        public ReactiveCommand RestartGameCommand { get; }

        /// <summary>
        /// Shares the _canRestart gate with RestartGameCommand, so teardown is offered only after a
        /// win.
        /// </summary>
        public ReactiveCommand TeardownBoardCommand { get; }
        #endregion

        #region Read Handlers
        /// <summary>
        /// Reads through to the logic created by the latest GameStarted, so each new game shows a
        /// new board.
        /// </summary>
        public IReadOnlyBoard2<ConnectFourGameLogic.Player> Board => _game.Board;
        #endregion

        #region Routed Messages
        private void Process(GameStarted m)
        {
            // The opponent PID is needed before any move, because TellOpponentAndSelf sends to it.
            _opponent = m.Opponent;
            // Disposes any clear timer still pending from an earlier GameStopped before the new
            // view is loaded.
            _clearBoard?.Dispose();
            _game = new ConnectFourGameLogic(m.ItsMyTurn);

            // Restart stays disabled until this new game produces a winner.
            _canRestart.Value = false;

            this.ItsMyTurn.Value = m.ItsMyTurn;
            // The model is built from this actor, so the view binds to the reactive properties and
            // subjects declared below.
            this.GamesViewStack.Load(this.ConnectFourModelBuilder.Build(this));
            this.FocusObjectProvider.RequestFocus(FocusObject.GamesDisplay);
        }

        private void Process(GameStopped m)
        {
            _clearBoard?.Dispose();
            // Replaces any earlier timer. After 3 seconds, focus returns to messaging and the game
            // view stack is emptied.
            _clearBoard = Connect.Utilities.Timer.Seconds(3, () =>
            {
                this.FocusObjectProvider.RequestFocus(FocusObject.MessagingDisplay);
                this.GamesViewStack.Clear();
            });
        }

        private void Process(ColumnHovered m)
        {
            // No turn check here: the sender's HoverColumn already checked, and both clients
            // receive the message.
            this.ChipHoverPosition.Value = m.ColumnIndex;
        }

        private void Process(ColumnPlayed m)
        {
            var x = m.ColumnIndex;
            // Both clients run this for every move, because PlayColumn sends to self and opponent.
            // A move is ignored before any game exists or when the logic rejects the column.
            if(_game == null || !_game.CanPlayColumn(x))
                return;

            // The returned row and the column form the Index2 of the cell the chip lands in, e.g.
            // column 3 landing in row 0 gives (3, 0).
            var y = _game.PlayColumn(x);

            // Chip dropped
            OnChipDropped.OnNext(new Index2(x, y));

            // Win
            if(_game.Winner != null)
            {
                // LocalPlayerWon is relative to this client's logic, so for one win the two
                // clients report opposite values.
                OnWin.OnNext(new WinInfo
                {
                    LocalPlayerWon = _game.Winner.Value == ConnectFourGameLogic.Player.Local,
                    WinningIndices = _game.WinningIndices
                });
                // Enables both the restart and the teardown commands.
                _canRestart.Value = true;
            }

            // Read back from the logic after the move instead of being toggled here, so both
            // clients follow the logic's turn rule.
            ItsMyTurn.Value = _game.ItsMyTurn;
        }

        private void Process(TeardownBoard m)
        {
            // Reaches both clients, because TeardownBoardCommand sends through
            // TellOpponentAndSelf.
            OnTeardownBoard.OnNext(Unit.Default);
        }
        #endregion

        #region Handlers
        private void HoverColumn(int column)
        {
            if(!ItsMyTurn.Value)
                return;

            TellOpponentAndSelf(new ColumnHovered {ColumnIndex = column});
        }

        private void PlayColumn(int column)
        {
            if(!ItsMyTurn.Value)
                return;
            // The local check keeps an invalid move off the wire. Process(ColumnPlayed) checks
            // again on each receiver.
            if(!_game.CanPlayColumn(column))
                return;

            TellOpponentAndSelf(new ColumnPlayed {ColumnIndex = column});
        }

        /// <summary>
        /// Sends the opponent's copy first, then this actor's own. Needs _opponent from GameStarted
        /// and _self from SetupContext.
        /// </summary>
        private void TellOpponentAndSelf(IMessage message)
        {
            _opponent.Tell(message);
            _self.Tell(message);
        }
        #endregion

        #region Injections
        [Inject]
        private Connect.UnityBridge.Provider.IFocusObjectProvider FocusObjectProvider;
        [Inject]
        private IGamesService GamesService;
        [Inject]
        private GamesViewStack GamesViewStack;
        [Inject]
        private ConnectFourModel.Builder ConnectFourModelBuilder;
        #endregion

        #region Model binding
        /// <summary>
        /// Assigned by ConnectFourGame.Start and passed back to the games service when a restart is
        /// requested.
        /// </summary>
        public Play Play { get; set; }

        /// <summary>
        /// Set by GameStarted and after each applied move; HoverColumn and PlayColumn read it.
        /// </summary>
        public ReactiveProperty<bool> ItsMyTurn { get; } = new ReactiveProperty<bool>();
        public ReactiveProperty<int> ChipHoverPosition { get; } = new ReactiveProperty<int>();
        /// <summary>
        /// Emits the landing cell of each applied move, in the order the moves are processed.
        /// </summary>
        public Subject<Index2> OnChipDropped { get; } = new Subject<Index2>();
        public Subject<WinInfo> OnWin { get; } = new Subject<WinInfo>();
        public Subject<Unit> OnTeardownBoard { get; } = new Subject<Unit>();
        #endregion

        #region IActor
        public string ActorName => "ConnectFour";

        public void SetupContext(IActorContext ctx)
        {
            // Stored so that TellOpponentAndSelf can route this client's own moves back through
            // the message handlers.
            _self = ctx.PID;

            ctx.Handle<GameStarted>(Process);
            ctx.Handle<GameStopped>(Process);
            ctx.Handle<ColumnHovered>(Process);
            ctx.Handle<ColumnPlayed>(Process);
            ctx.Handle<TeardownBoard>(Process);
        }
        #endregion

        #region State and Initialization
        /// <summary>
        /// Gates both restart and teardown; cleared on GameStarted and set on a win.
        /// </summary>
        private readonly ReactiveProperty<bool> _canRestart = new ReactiveProperty<bool>(initialValue: false);

        private ConnectFourGameLogic _game;
        private PID _opponent;
        private PID _self;
        private IDisposable _clearBoard;

        /// <summary>
        /// The command delegates read injected fields only when a command executes, so injection
        /// only has to be complete before the first use, not at construction.
        /// </summary>
        public ConnectFourActor()
        {
            HoverOverColumnCommand = Command.Create<int>(HoverColumn);
            ClickOnColumnCommand = Command.Create<int>(PlayColumn);
            RestartGameCommand = Command.Create(_canRestart, () => this.GamesService.RestartPlay(this.Play));
            TeardownBoardCommand = Command.Create(_canRestart, () => TellOpponentAndSelf(new TeardownBoard()));
        }
        #endregion
    }
}
