/*
 * Common base for form elements. Each element shows its value as a read-only string Content, takes
 * string input through TrySetValue, and has enabled and visible flags that both start true.
 */
using UniRx;

namespace Connect.GUISupport.FormElements {
	public abstract class FormElement
	{
		public abstract IReadOnlyReactiveProperty<string> Content { get; }

		public abstract bool TrySetValue(string stringValue);

		public ReactiveProperty<bool> IsEnabled { get;  }

		public ReactiveProperty<bool> IsVisible { get; }

		protected FormElement() {
			IsEnabled = new ReactiveProperty<bool>(true);
			IsVisible = new ReactiveProperty<bool>(true);
		}
	}

	public static class Extensions
	{
		/// <summary>
		/// These shorthands set the flags, and subscribers to the properties see each change.
		/// </summary>
		public static void Enable(this FormElement @this) {
			@this.IsEnabled.Value = true;
		}

		public static void Disable(this FormElement @this) {
			@this.IsEnabled.Value = false;
		}

		public static void Show(this FormElement @this) {
			@this.IsVisible.Value = true;
		}

		public static void Hide(this FormElement @this) {
			@this.IsVisible.Value = false;
		}
	}
}
