/*
 * Keeps the state of one Connect Four game on a board 7 wide and 6 high, with column x and row y,
 * where row 0 is the bottom. PlayColumn drops a chip for whichever side holds the turn into the
 * lowest empty row of the column. It then rescans every horizontal, vertical and diagonal line of
 * the board for four in a row. A win records Winner and WinningIndices, blocks further moves and
 * clears ItsMyTurn; otherwise the turn passes to the other side.
 */
using System.Collections.Generic;
using System.Linq;
using Connect.Games.Types;

namespace Connect.Games
{
    public class ConnectFourGameLogic
    {
        public const int Width = 7;
        public const int Height = 6;

        /// <summary>
        /// Cells start as Player.None, the default value of the enum, so an untouched cell reads as
        /// empty.
        /// </summary>
        private readonly Board2<Player> _board = new Board2<Player>(new Size2(Width, Height));
        
        public enum Player
        {
            None = 0,
            Local = 1,
            Opponent = 2,
        }
        
        public ConnectFourGameLogic(bool localPlayerStarts)
        {
            ItsMyTurn = localPlayerStarts;
        }
        
        public bool ItsMyTurn { get; private set; }
        
        public Player CurrentPlayer => ItsMyTurn ? Player.Local : Player.Opponent;

        public Player? Winner { get; private set; }
        public IList<Index2> WinningIndices { get; private set; }
        
        public IReadOnlyBoard2<Player> Board => _board;

        /// <summary>
        /// Column must lie in 0..Width-1, since it indexes the board array directly.
        /// </summary>
        public bool CanPlayColumn(int column) => GetFirstFreeRow(column).HasValue;

        /// <returns>the row in which the chip is inserted, or -1 if the column is full</returns>
        public int PlayColumn(int column)
        {
            if (Winner.HasValue) return -1;
            var row = GetFirstFreeRow(column);
            if (!row.HasValue) return -1;
            _board.Set(column, row.Value, CurrentPlayer);
            if (HasWinCondition())
            {
                // After a win the flag stays false, so the local side is never left holding the
                // turn.
                ItsMyTurn = false;
            }
            else
            {
                ItsMyTurn = !ItsMyTurn;
            }
            return row.Value;
        }

        private int? GetFirstFreeRow(int column)
        {
            for (var i = 0; i < Height; i++)
            {
                if (_board.Get(column, i) == Player.None) return i;
            }
            return null;
        }
        
        private bool HasWinCondition()
        {
            // Any stops at the first line holding four in a row, so only that line's cells end up
            // in WinningIndices.
            return _board.GetHorizontals().Any(HasWinConditionIn) ||
                   _board.GetVerticals().Any(HasWinConditionIn) ||
                   _board.GetDiagonals1().Any(HasWinConditionIn) ||
                   _board.GetDiagonals2().Any(HasWinConditionIn);
        }

        /// <summary>
        /// Walks one line while keeping the current run of same-player cells: an empty cell clears
        /// the run, and a different player restarts it with that cell. For example, Local, Local,
        /// then four Opponent cells restarts the run at the third cell and reaches four at the
        /// sixth, which sets Winner to Opponent.
        /// </summary>
        private bool HasWinConditionIn(Index2Value<Player>[] line)
        {
            var winningIndices = new List<Index2Value<Player>>();
            foreach (var item in line)
            {
                if (item.Value == Player.None)
                {
                    winningIndices.Clear();
                    continue;
                }
                if (winningIndices.Count == 0)
                {
                    winningIndices.Add(item);
                }
                else if (winningIndices[0].Value != item.Value)
                {
                    winningIndices.Clear();
                    winningIndices.Add(item);
                }
                else
                {
                    winningIndices.Add(item);
                    if (winningIndices.Count == 4)
                    {
                        Winner = item.Value;
                        WinningIndices = 
                            winningIndices.Select(it => new Index2(it.X, it.Y)).ToArray();
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
