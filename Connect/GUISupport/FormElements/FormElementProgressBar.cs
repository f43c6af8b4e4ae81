/*
 * A form element that refuses values set from outside and shows a progress fraction as a whole
 * percentage: 0.456 becomes "46%".
 */
using UniRx;

namespace Connect.GUISupport.FormElements {
	public class FormElementProgressBar : FormElement
	{
		/// <summary>From 0 to 1.</summary>
		public IReadOnlyReactiveProperty<float> Progress { get; }

		public override IReadOnlyReactiveProperty<string> Content { get; }

		public override bool TrySetValue(string stringValue) {
			// not interactive from the outside
			return false;
		}

		public FormElementProgressBar(IReadOnlyReactiveProperty<float> progress) {
			Progress = progress;
			Content = progress.Select(p => $"{p * 100:0}%").ToReactiveProperty();
		}
	}
}
