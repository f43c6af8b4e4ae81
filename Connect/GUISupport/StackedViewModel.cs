/*
 * View model meant for ViewStack, which pops it when GoBackCommand runs; the command is enabled
 * only while GoBackEnabled is true.
 */
using UniRx;

namespace Connect.GUISupport {
	public abstract class StackedViewModel : ViewModel
	{
		public ReactiveProperty<bool> GoBackEnabled { get; }

		public ReactiveCommand GoBackCommand { get; }

		protected StackedViewModel() {
			GoBackEnabled = new ReactiveProperty<bool>(true);
			GoBackCommand = new ReactiveCommand(GoBackEnabled);
		}
	}
}
