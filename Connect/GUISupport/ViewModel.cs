/*
 * Base view model that gathers subscriptions, added via AddSubscriptions or DisposeWith, and
 * disposes them all when the model is disposed.
 */
using System;
using JetBrains.Annotations;
using UniRx;

namespace Connect.GUISupport {
	public abstract class ViewModel : IDisposable
	{
		readonly CompositeDisposable _disposables = new CompositeDisposable();

		public void AddSubscriptions(params IDisposable[] subscriptions) {
			foreach (var subscription in subscriptions)
				_disposables.Add(subscription);
		}

		public void Dispose() {
			_disposables.Dispose();
		}
	}
}
