/*
 * Gives the coin a view model whose click command, made by the nested builder, records that
 * tutorials are finished and shows a memo on the screen-space stack. Every click also fires the
 * coin quest trigger.
 */
using System;
using Connect.Items;
using Connect.ScreenSpace;
using Connect.ScreenSpace.ViewModels;
using Connect.TutorBot;
using Connect.Translation;
using Connect.Utilities;
using UniRx;
using Zenject;

namespace Connect.Objects.Coin.ViewModels
{
    public class Coin : GUISupport.ViewModel
    {
        public ReactiveCommand ClickCommand { get; }

        public Coin(ReactiveCommand clickCommand)
        {
            ClickCommand = clickCommand;
            // Subscribing in the constructor means any command passed in, not only the builder's,
            // reports coin clicks to the quest trigger.
            ClickCommand.Subscribe(_ => QuestTrigger.CoinClicked.Execute());
        }

        internal class Builder
        {
            [Inject] private IItemService ItemService;
            [Inject] private ScreenSpaceViewStack ScreenSpaceViewStack;

            public Coin Build()
            {
                return new Coin(
                     Command.Create(() =>
                     {
                         ItemService.TutorialsFinished();
                         ScreenSpaceViewStack.CreateLoadCommand(NYIMemo).Execute();
                     })
                );
            }

            /// <summary>
            /// The memo's command clears the whole screen-space stack rather than removing only
            /// this memo.
            /// </summary>
            private Memo NYIMemo()
            {
                return new Memo(
                     Translator.tr("Objects.Coin.NYIMemo.Title"),
                     new object[] {
                         new Memo.Element.MultiLineText(Translator.tr("Objects.Coin.NYIMemo.Description"))
                     },
                     Command.Create(ScreenSpaceViewStack.Clear)
                );
            }
        }
    }
}
