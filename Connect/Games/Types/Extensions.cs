/*
 * Visits every cell of a read-only board in row-major order, y outer and x inner, so (0,0), (1,0)
 * and so on come before (0,1); the value variant pairs each index with its cell's current value.
 */
using System;
namespace Connect.Games.Types
{
    public static class Extensions
    {
        public static void ForEachPosition<T>(this IReadOnlyBoard2<T> @this, Action<Index2> action)
        {
            for (var y = 0; y < @this.Size.Height; y++)
            {
                for (var x = 0; x < @this.Size.Width; x++)
                    action(new Index2(x, y));
            }
        }
        
        public static void ForEachPositionValue<T>(this IReadOnlyBoard2<T> @this, Action<Index2Value<T>> action)
        {
            ForEachPosition(@this, ind => action(new Index2Value<T>(ind, @this.Get(ind))));
        }
    }
}
