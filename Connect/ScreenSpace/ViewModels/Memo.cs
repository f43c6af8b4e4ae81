/*
 * Describes a memo screen: a title, a close command, optional question-mark and back commands, and
 * a list of content elements. Elements is an object array, so a memo can mix any of the nested
 * Element types (images, image buttons, input fields, progress bars, toggles, texts and dividers)
 * in display order. Each element type only holds the data and commands for its row. The only logic
 * an element owns is LabelToggleButton flipping its own state.
 */
using Connect.GUISupport;
using Connect.Utilities;
using UniRx;
using UnityEngine;
using Zenject;

namespace Connect.ScreenSpace.ViewModels
{
    public class Memo : ViewModel
    {
        public ReactiveCommand QuestionMarkCommand { get; }
        public string Title { get; }
        public ReactiveCommand CloseCommand { get; }
        /// <summary>
        /// Untyped array; its entries are instances of the nested Element classes, in the order
        /// they are listed.
        /// </summary>
        public object[] Elements { get; }
        public ReactiveCommand GoBackCommand { get; }

        public Memo(string title,
                    object[] elements,
                    ReactiveCommand closeCommand,
                    ReactiveCommand questionMarkCommand = null,
                    ReactiveCommand goBackCommand = null)
        {
            Title = title;
            Elements = elements;
            CloseCommand = closeCommand;
            // Missing optional commands fall back to Command.CreateDisabled(), so these two
            // properties are never null, while CloseCommand is stored as passed.
            GoBackCommand = goBackCommand ?? Command.CreateDisabled();
            QuestionMarkCommand = questionMarkCommand ?? Command.CreateDisabled();
        }

        public static class Element
        {
            public class ImageSmallCentered
            {
                public string Sprite { get; }

                public ImageSmallCentered(string sprite)
                {
                    Sprite = sprite;
                }
            }

            public class ImageTextButtonCentered
            {
                public string Sprite { get; }
                public string Text { get; }
                public ReactiveCommand ClickCommand { get; }

                public ImageTextButtonCentered(string sprite,
                                               string text,
                                               ReactiveCommand clickCommand)
                {
                    Sprite = sprite;
                    Text = text;
                    ClickCommand = clickCommand;
                }
            }

            public class ImageTextButtonRight
            {
                public string Sprite { get; }
                public string Text { get; }
                public ReactiveCommand ClickCommand { get; }

                public ImageTextButtonRight(string sprite,
                                            string text,
                                            ReactiveCommand clickCommand)
                {
                    Sprite = sprite;
                    Text = text;
                    ClickCommand = clickCommand;
                }
            }

            public class LabelInputField
            {
                public enum InputType
                {
                    Alphanumeric,
                    Numeric,
                    Password,
                    Email
                }

                public string HeaderText { get; }
                /// <summary>
                /// Writable property shared with the caller, so text typed into the field is
                /// visible to whoever supplied the property.
                /// </summary>
                public ReactiveProperty<string> InputText { get; }
                /// <summary>
                /// Defaults to Alphanumeric when the caller gives no type.
                /// </summary>
                public InputType InputTextType { get; }
                
                public LabelInputField(string headerText,
                                       ReactiveProperty<string> inputText,
                                       InputType inputTextType = InputType.Alphanumeric) 
                {
                    HeaderText = headerText;
                    InputText = inputText;
                    InputTextType = inputTextType;
                }
            }

            public class ProgressBar
            {
                /// <summary>
                /// A fraction expected in the range 0 to 1, as produced for example by
                /// LoadingScreen's normalized progress.
                /// </summary>
                public IReadOnlyReactiveProperty<float> NormalizedValue { get; }

                public ProgressBar(IReadOnlyReactiveProperty<float> normalizedValue)
                {
                    NormalizedValue = normalizedValue;
                }
            }

            public class LabelToggleButton
            {
                public string Label { get; }
                /// <summary>
                /// Exposes the caller's property read-only; the only write path here is
                /// ToggleCommand.
                /// </summary>
                public IReadOnlyReactiveProperty<bool> IsSelected { get; }
                public ReactiveCommand ToggleCommand { get; }

                public LabelToggleButton(string label, ReactiveProperty<bool> isSelected)
                {
                    Label = label;
                    IsSelected = isSelected;
                    ToggleCommand = new ReactiveCommand();
                    // Each execution inverts the shared property, so true becomes false and the
                    // caller's property sees the same change.
                    ToggleCommand.Subscribe(_ => isSelected.Value = !isSelected.Value);
                }
            }

            public class SingleLineText
            {
                /// <summary>
                /// A public mutable field, unlike the read-only properties of the other elements.
                /// </summary>
                public string Text;

                public SingleLineText(string text)
                {
                    Text = text;
                }
            }

            public class MultiLineText
            {
                public string Text;

                public MultiLineText(string text)
                {
                    Text = text;
                }
            }

            /// <summary>
            /// Carries no data; its type alone marks a separator in the element list.
            /// </summary>
            public class Divider
            {
            }
        }
    }
}
