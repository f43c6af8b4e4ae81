/*
 * Immutable board position paired with the value held there; Index builds a fresh Index2 from X
 * and Y on each read.
 */
namespace Connect.Games.Types
{
    public struct Index2Value<T>
    {
        public int X { get; }
        public int Y { get; }
        public Index2 Index => new Index2(X, Y);
        public T Value { get; }
        
        public Index2Value(int x, int y, T value)
        {
            X = x;
            Y = y;
            Value = value;
        }

        public Index2Value(Index2 index2, T value)
            : this(index2.X, index2.Y, value)
        {
        }
    }
}
