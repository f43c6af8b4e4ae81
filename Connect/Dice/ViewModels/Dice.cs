/*
 * A view model whose click command is the games service's play-request command itself. The nested
 * Builder takes that command from the injected service.
 */
using Connect.GUISupport;
using UniRx;
using Zenject;

namespace Connect.Dice.ViewModels {
    public class Dice : ViewModel {
        public ReactiveCommand ClickCommand { get; }

        public Dice(ReactiveCommand clickCommand)
        {
            ClickCommand = clickCommand;
        }

        #region Builder

        internal class Builder {
            [Inject] private Games.IGamesService GamesService;

            /// <summary>
            /// Each call returns a new Dice that shares the same command instance.
            /// </summary>
            public Dice Build()
            {
                return new Dice(GamesService.SendPlayRequestCommand);
            }
        }

        #endregion
    }
}
