/*
 * Passes the name "Games" to the base ViewStack and adds no behaviour.
 */
using Connect.GUISupport;

namespace Connect.Games
{
    public class GamesViewStack : ViewStack
    {
        public GamesViewStack() : base("Games")
        {
        }
    }
}
