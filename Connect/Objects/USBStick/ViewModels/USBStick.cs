/*
 * Defines a view model whose click command, made by the nested builder, loads a memo onto the
 * screen-space view stack. The memo shows a translated title and a multi-line description, and its
 * command clears that stack.
 */
using UniRx;
using Zenject;
using Connect.Utilities;
using Connect.ScreenSpace;
using Connect.GUISupport;
using Connect.ScreenSpace.ViewModels;
using Connect.Translation;

namespace Connect.Objects.USBStick.ViewModels
{
    public class USBStick : ViewModel
    {
        public ReactiveCommand ClickCommand { get; }

        public USBStick(ReactiveCommand clickCommand)
        {
            ClickCommand = clickCommand;
        }

        internal class Builder
        {
            [Inject]
            private ScreenSpaceViewStack ScreenSpaceViewStack;

            public USBStick Build()
            {
                // NYIMemo is passed uncalled to CreateLoadCommand, so Build itself creates no
                // memo.
                return new USBStick(ScreenSpaceViewStack.CreateLoadCommand(NYIMemo));
            }

            private Memo NYIMemo()
            {
                return new Memo(Translator.tr("Objects.USBStick.NYIMemo.Title"), new object[]
                {
                    new Memo.Element.MultiLineText(Translator.tr("Objects.USBStick.NYIMemo.Description"))
                },
                Command.Create(ScreenSpaceViewStack.Clear));
            }
        }
    }
}
