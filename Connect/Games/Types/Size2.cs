namespace Connect.Games.Types
{
    /// <summary>
    /// Immutable board dimensions. Iteration keeps x below Width and y below Height.
    /// </summary>
    public struct Size2
    {
        public int Width { get; }
        public int Height { get; }
        
        public Size2(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }
}
