/*
 * Generic two-dimensional board stored as a T[x, y] array, with y growing upward. Besides reading
 * and writing cells, it slices the board into lines: one per row, one per column, and two families
 * of diagonals, each line an array of position-value pairs copied from the current cells.
 * Diagonals start at edge cells and step with a neighbour function until MakeValidIndex returns
 * null at the border.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Connect.Games.Types
{
    public class Board2<T> : IBoard2<T>, IReadOnlyBoard2<T>
    {
        private T[,] _array;

        public Size2 Size { get; }

        public Board2(Size2 size)
        {
            Size = size;
            Clear();
        }
        
        /// <summary>
        /// Replaces the whole array, so every cell returns to default(T).
        /// </summary>
        public void Clear() => _array = new T[Size.Width, Size.Height];
        
        public void Set(int x, int y, T v) => _array[x, y] = v;
        public void Set(Index2 i, T v) => _array[i.X, i.Y] = v;
        
        public T Get(int x, int y) => _array[x, y];
        public T Get(Index2 i) => _array[i.X, i.Y];
        
        /// <summary>
        /// Rows run from y = 0 upward, and each row is listed left to right.
        /// </summary>
        public List<Index2Value<T>[]> GetHorizontals()
        {
            var arrays = new List<Index2Value<T>[]>();
            for (var y = 0; y < Size.Height; y++)
            {
                var a = new Index2Value<T>[Size.Width];
                for (var x = 0; x < Size.Width; x++)
                    a[x] = new Index2Value<T>(x, y, _array[x, y]);
                arrays.Add(a);
            }
            return arrays;
        }
        
        /// <summary>
        /// Columns run from x = 0 rightward, and each column is listed bottom to top.
        /// </summary>
        public List<Index2Value<T>[]> GetVerticals()
        {
            var arrays = new List<Index2Value<T>[]>();
            for (var x = 0; x < Size.Width; x++)
            {
                var a = new Index2Value<T>[Size.Height];
                for (var y = 0; y < Size.Height; y++)
                    a[y] = new Index2Value<T>(x, y, _array[x, y]);
                arrays.Add(a);
            }
            return arrays;
        }

        /// <summary>
        /// Up-right diagonals start on the bottom row and the left column; y starts at 1 so that
        /// (0, 0) is not used twice. A 7x6 board gives 7 + 5 = 12 lines, ranging from six cells
        /// down to one.
        /// </summary>
        public List<Index2Value<T>[]> GetDiagonals1()
        {
            var startIndices = new List<Index2>();
            for (var x = 0; x < Size.Width; x++)
                startIndices.Add(new Index2(x, 0));
            for (var y = 1; y < Size.Height; y++)
                startIndices.Add(new Index2(0, y));
            return GetDiagonalsInternal(startIndices, TopRightOf);
        }

        /// <summary>
        /// Up-left diagonals mirror this, starting on the bottom row and the right column.
        /// </summary>
        public List<Index2Value<T>[]> GetDiagonals2()
        {
            var startIndices = new List<Index2>();
            for (var x = 0; x < Size.Width; x++)
                startIndices.Add(new Index2(x, 0));
            for (var y = 1; y < Size.Height; y++)
                startIndices.Add(new Index2(Size.Width-1, y));
            return GetDiagonalsInternal(startIndices, TopLeftOf);
        }

        /// <summary>
        /// Follows nextIndex from each start until it yields null, so every line ends at the
        /// board's edge.
        /// </summary>
        private List<Index2Value<T>[]> GetDiagonalsInternal(List<Index2> startIndices,
            Func<Index2, Index2?> nextIndex)
        {
            var arrays = new List<Index2Value<T>[]>();
            foreach (var index in startIndices)
            {
                var a = new List<Index2Value<T>>();
                
                for (var next = (Index2?)index; next.HasValue; next = nextIndex(next.Value))
                {
                    a.Add(new Index2Value<T>(next.Value.X, next.Value.Y, Get(next.Value)));
                }
                arrays.Add(a.ToArray());
            }
            return arrays;
        }

        /// <summary>
        /// Returns null for any coordinate outside 0..Width-1 or 0..Height-1; the direction helpers
        /// below rely on this to end their walks.
        /// </summary>
        private Index2? MakeValidIndex(int x, int y)
        {
            Index2? next;
            if (x >= Size.Width || x < 0 || y >= Size.Height || y < 0)
            {
                next = null;
            }
            else
            {
                next = new Index2(x, y);
            }
            return next;
        }

        public Index2? TopOf(Index2 i) => MakeValidIndex(i.X, i.Y + 1);
        public Index2? TopRightOf(Index2 i) => MakeValidIndex(i.X + 1, i.Y + 1);
        public Index2? RightOf(Index2 i) => MakeValidIndex(i.X + 1, i.Y);
        public Index2? BottomRightOf(Index2 i) => MakeValidIndex(i.X + 1, i.Y - 1);
        public Index2? BottomOf(Index2 i) => MakeValidIndex(i.X, i.Y - 1);
        public Index2? BottomLeftOf(Index2 i) => MakeValidIndex(i.X - 1, i.Y - 1);
        public Index2? LeftOf(Index2 i) => MakeValidIndex(i.X - 1, i.Y);
        public Index2? TopLeftOf(Index2 i) => MakeValidIndex(i.X - 1, i.Y + 1);

        /// <summary>
        /// Prints rows top to bottom so row 0 comes last. Each row is prefixed with "y|" and has
        /// one formatter character per cell, followed by a separator line and the column numbers.
        /// For width 7 the footer reads " +-------" and "  0123456".
        /// </summary>
        public string Format(Func<T, char> formatter)
        {
            var s = "";
            for (var y = Size.Height - 1; y >= 0; y--)
            {
                s += $"{y}|";
                for (var x = 0; x < Size.Width; x++)
                    s += formatter(Get(x, y));
                s += "\n";
            }
            s += $" +{new string('-', Size.Width)}";
            s += "\n  ";
            for (var x = 0; x < Size.Width; x++)
                s += x;
            return s;
        }
    }
}
