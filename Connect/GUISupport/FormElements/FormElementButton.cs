/*
 * Button element whose ClickCommand can execute only while IsEnabled is true.
 */
using UniRx;

namespace Connect.GUISupport.FormElements {
	public class FormElementButton : FormElement
	{
		public ReactiveCommand ClickCommand { get; }

		public override bool TrySetValue(string stringValue) {
			// not interactive from the outside
			return false;
		}

		/// <summary>
		/// Stays empty unless a subclass overrides Content.
		/// </summary>
		public override IReadOnlyReactiveProperty<string> Content { get; } = new ReactiveProperty<string>();

		public FormElementButton() {
			ClickCommand = new ReactiveCommand(IsEnabled);
		}
	}
}
