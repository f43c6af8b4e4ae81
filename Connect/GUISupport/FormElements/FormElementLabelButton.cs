/*
 * Button whose Content is its editable Text, so TrySetValue just replaces the label and always
 * succeeds.
 */
using UniRx;

namespace Connect.GUISupport.FormElements {
	public class FormElementLabelButton : FormElementButton
	{
		public ReactiveProperty<string> Text { get; }

		public override IReadOnlyReactiveProperty<string> Content => Text;

		public override bool TrySetValue(string stringValue)
		{
			Text.Value = stringValue;
			return true;
		}

		public FormElementLabelButton() : this("")
		{
		}

		public FormElementLabelButton(string buttonText) : this(new ReactiveProperty<string>(buttonText))
		{
		}

		/// <summary>
		/// Shares the passed property, so outside changes to it show on the button.
		/// </summary>
		public FormElementLabelButton(ReactiveProperty<string> buttonText) {
			Text = buttonText;
		}

		public FormElementLabelButton(IObservable<string> buttonText) {
			// Shows an empty label until the observable emits.
			Text = buttonText.ToReactiveProperty("");
		}
	}
}
