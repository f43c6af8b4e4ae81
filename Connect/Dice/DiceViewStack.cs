/*
 * Loads a new dice view model into the "Dice" stack whenever a play request can be sent, and loads
 * null when it no longer can.
 */
using Connect.Dice.ViewModels;
using Connect.GUISupport;
using Connect.Games;
using UniRx;
using Zenject;

namespace Connect.Dice {
    public class DiceViewStack : ViewStack {
        [Inject] private IGamesService GamesService;
        [Inject] private ViewModels.Dice.Builder DiceBuilder;

        public DiceViewStack () : base ( "Dice" )
        {
        }

        /// <summary>
        /// Runs after field injection, so both fields are set before subscribing.
        /// </summary>
        [Inject]
        void Init()
        { 
            this.GamesService.SendPlayRequestCommand.CanExecute
                .Select(b => b ? this.DiceBuilder.Build() : null)
                .Subscribe(Load);
        }
    }
}
