/*
 * Defines a memo view model with a title, a question-mark command, a close command and two image
 * buttons, each with its own command, text and sprite ID. The Builder takes everything except the
 * close command from the caller. It creates the close command itself, so that closing calls
 * ScreenSpaceViewStack.Clear on the injected view stack.
 */
using Connect.GUISupport;
using Connect.Utilities;
using UniRx;
using Zenject;

namespace Connect.ScreenSpace.ViewModels
{
    public class Memo2Buttons : ViewModel
    {
        public string TitleLocalizedText { get; }
        public ReactiveCommand QuestionMarkCommand { get; }
        public ReactiveCommand CloseCommand { get; }
        public ReactiveCommand FirstButton { get; }
        public string FirstButtonLocalizedText { get; }
        public string FirstSpriteID { get; }
        public ReactiveCommand SecondButton { get; }
        public string SecondButtonLocalizedText { get; }
        public string SecondSpriteID { get; }

        /// <summary>
        /// Stores every argument as given. Unlike Memo, there is no fallback for a null
        /// question-mark command.
        /// </summary>
        public Memo2Buttons(string titleLocalizedText,
                            ReactiveCommand questionMarkCommand,
                            ReactiveCommand closeCommand,
                            ReactiveCommand firstButton,
                            string firstButtonLocalizedText,
                            string firstSpriteID,
                            ReactiveCommand secondButton,
                            string secondButtonLocalizedText,
                            string secondSpriteID)
        {
            TitleLocalizedText = titleLocalizedText;
            QuestionMarkCommand = questionMarkCommand;
            CloseCommand = closeCommand;
            FirstButton = firstButton;
            FirstButtonLocalizedText = firstButtonLocalizedText;
            FirstSpriteID = firstSpriteID;
            SecondButton = secondButton;
            SecondButtonLocalizedText = secondButtonLocalizedText;
            SecondSpriteID = secondSpriteID;
        }
        
        public class Builder
        {
            /// <summary>
            /// Filled by Zenject injection; Build needs it to create the close command.
            /// </summary>
            [Inject]
            ScreenSpaceViewStack ScreenSpaceViewStack;

            /// <summary>
            /// The caller's commands, texts and sprite IDs are passed through unchanged. Only the
            /// close command is created here, so closing this memo calls Clear on the whole view
            /// stack rather than removing just this view.
            /// </summary>
            public Memo2Buttons Build(string title,
                                      ReactiveCommand questionMarkCommand,
                                      ReactiveCommand firstButtonCommand,
                                      string firstButtonText,
                                      string firstButtonSprite,
                                      ReactiveCommand secondButtonCommand,
                                      string secondButtonText,
                                      string secondButtonSprite)
            {
                return new Memo2Buttons(title,
                                        questionMarkCommand,
                                        Command.Create(ScreenSpaceViewStack.Clear),
                                        firstButtonCommand,
                                        firstButtonText,
                                        firstButtonSprite,
                                        secondButtonCommand,
                                        secondButtonText,
                                        secondButtonSprite);
            }
        }
    }
}
