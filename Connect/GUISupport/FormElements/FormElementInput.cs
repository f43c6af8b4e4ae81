/*
 * A text input form element. Its Content is the editable text itself, it accepts any value, and it
 * carries a placeholder and a focus flag.
 */
using UniRx;

namespace Connect.GUISupport.FormElements {
	public class FormElementInput : FormElement
	{
		public ReactiveProperty<string> Text { get; }

		public string Placeholder { get; }

		public ReactiveProperty<bool> HasFocus { get; } = new ReactiveProperty<bool>(false);

		public override IReadOnlyReactiveProperty<string> Content => Text;

		public override bool TrySetValue(string stringValue)
		{
			Text.Value = stringValue;
			return true;
		}

		public FormElementInput() : this("", "")
		{
		}

		public FormElementInput(string text, string placeholder) : this(new ReactiveProperty<string>(text))
		{
			Placeholder = placeholder;
		}

		/// <summary>
		/// Built this way, Placeholder stays null.
		/// </summary>
		public FormElementInput(ReactiveProperty<string> text) {
			Text = text;
		}
	}
}
