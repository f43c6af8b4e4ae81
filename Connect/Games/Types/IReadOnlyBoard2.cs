/*
 * Read-only grid of T with a Size, cell reads by coordinates or Index2, lines in four directions
 * and neighbour lookups in eight, plus text output.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

namespace Connect.Games.Types
{
    public interface IReadOnlyBoard2<T>
    {
        Size2 Size { get; }

        T Get(int x, int y);
        T Get(Index2 i);

        List<Index2Value<T>[]> GetHorizontals();

        List<Index2Value<T>[]> GetVerticals();

        List<Index2Value<T>[]> GetDiagonals1();

        List<Index2Value<T>[]> GetDiagonals2();

        /// <summary>
        /// The neighbour lookups return a nullable Index2, so callers must handle null.
        /// </summary>
        Index2? TopOf(Index2 i);

        Index2? TopRightOf(Index2 i);

        Index2? RightOf(Index2 i);

        Index2? BottomRightOf(Index2 i);

        Index2? BottomOf(Index2 i);
        
        Index2? BottomLeftOf(Index2 i);

        Index2? LeftOf(Index2 i);

        Index2? TopLeftOf(Index2 i);

        string Format(Func<T, char> formatter);
    }
}
