/*
 * Reactive slot for one view model that disposes the previous model whenever a different one is
 * assigned.
 */
using System;
using UniRx;
using JetBrains.Annotations;

namespace Connect.GUISupport {
	public class ViewModelSelector : ViewModelSelector<ViewModel> {}

	public class ViewModelSelector<TViewModel> : IReactiveProperty<TViewModel> where TViewModel : ViewModel 
	{
		public IDisposable Subscribe(IObserver<TViewModel> observer) {
			return _property.Subscribe(observer);
		}

		TViewModel IReadOnlyReactiveProperty<TViewModel>.Value => _property.Value;

		[CanBeNull] public TViewModel Value {
			get {
				return _property.Value;
			}

			set {
				if (_property.Value != value) {
					_property.Value?.Dispose();
				}
				// Resetting to default first makes every assignment notify, even of the same
				// model, so subscribers see null and then the value.
				_property.Value = default(TViewModel);
				_property.Value = value;
			}
		}

		public bool HasValue => _property.HasValue;

		readonly ReactiveProperty<TViewModel> _property = new ReactiveProperty<TViewModel>();
	}
}
