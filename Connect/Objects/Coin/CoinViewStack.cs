/*
 * Sets up a view stack named "Coin" that loads the coin view model once Zenject has injected the
 * builder.
 */
using Connect.ScreenSpace;
using Zenject;

namespace Connect.Objects.Coin
{
    public class CoinViewStack : GUISupport.ViewStack
    {
        [Inject] private ViewModels.Coin.Builder CoinBuilder;

        public CoinViewStack() : base("Coin")
        {
        }

        [Inject]
        private void Init()
        {
            Load(CoinBuilder.Build());
        }
    }
}
