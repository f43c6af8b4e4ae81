/*
 * Checkbox element whose Content mirrors IsChecked as "x" or as an empty string.
 */
using UniRx;

namespace Connect.GUISupport.FormElements {
	public class FormElementCheckbox : FormElement
	{
		public ReactiveProperty<bool> IsChecked { get; }

		public override IReadOnlyReactiveProperty<string> Content { get; }

		public override bool TrySetValue(string stringValue)
		{
			// Any non-empty string checks the box, and null or empty unchecks it.
			IsChecked.Value = !string.IsNullOrEmpty(stringValue);
			return true;
		}

		public FormElementCheckbox(bool isChecked) : this(new ReactiveProperty<bool>(isChecked))
		{
		}

		public FormElementCheckbox(ReactiveProperty<bool> isChecked) {
			// Without a backing property, the box gets an unchecked one and is also disabled and
			// hidden.
			if (isChecked == null) {
				isChecked = new ReactiveProperty<bool>(false);
				IsEnabled.Value = false;
				IsVisible.Value = false;
			}
			IsChecked = isChecked;
			Content = IsChecked.Select(x => x ? "x" : "").ToReactiveProperty();
		}
	}
}
