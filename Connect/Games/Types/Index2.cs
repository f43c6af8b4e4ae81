/*
 * Immutable board position, where X is the column and Y the row.
 */
namespace Connect.Games.Types
{
    public struct Index2
    {
        public int X { get; }
        public int Y { get; }
        
        public Index2(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
