/*
 * Adds clearing and cell setting to the read-only board contract.
 */
namespace Connect.Games.Types
{
    public interface IBoard2<T> : IReadOnlyBoard2<T>
    {
        void Clear();
        void Set(int x, int y, T value);
        void Set(Index2 i, T value);
    }
}
