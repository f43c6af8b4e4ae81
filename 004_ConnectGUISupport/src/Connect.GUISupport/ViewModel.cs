using System;
using JetBrains.Annotations;
using UniRx;

namespace Connect.GUISupport {
	public abstract class ViewModel : IDisposable
	{
		readonly CompositeDisposable _disposables = new CompositeDisposable();

		public void Dispose() {
			_disposables.Dispose();
		}
	}
}
