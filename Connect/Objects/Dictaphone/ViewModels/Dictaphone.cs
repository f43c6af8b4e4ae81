/*
 * Dictaphone view model whose click command loads a placeholder memo onto the screen-space view
 * stack. The memo is handed a command that clears that same stack. The nested builder wires both
 * through its one injected stack.
 */
using Connect.GUISupport;
using Connect.ScreenSpace;
using Connect.ScreenSpace.ViewModels;
using Connect.Translation;
using Connect.Utilities;
using UniRx;
using Zenject;

namespace Connect.Objects.Dictaphone.ViewModels
{
    public class Dictaphone : ViewModel
    {
        internal class Builder
        {
            [Inject] ScreenSpaceViewStack ScreenSpaceViewStack;

            public Dictaphone Build()
            {
                // Passes the memo method as a delegate rather than a built memo; the second
                // argument is null.
                return new Dictaphone(ScreenSpaceViewStack.CreateLoadCommand(NYIMemo, null));
            }

            Memo NYIMemo()
            {
                return new Memo(Translator.tr("Objects.Dictaphone.NYIMemo.Title"),
                    new object[1] {
                        new Memo.Element.MultiLineText(Translator.tr("Objects.Dictaphone.NYIMemo.Description"))
                    },
                    Command.Create(ScreenSpaceViewStack.Clear),
                    null,
                    null);
            }
        }

        public ReactiveCommand ClickCommand { get; }

        public Dictaphone(ReactiveCommand clickCommand)
        {
            ClickCommand = clickCommand;
        }
    }
}
