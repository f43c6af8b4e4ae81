/*
 * Navigation stack whose top view model is published as the active view. StackedViewModels are
 * pushed on top and pop themselves through GoBackCommand. Any other model, or null, disposes the
 * whole stack and becomes its only entry. Popped models are disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.Logging;
using Connect.Utilities.ExtensionMethods;
using JetBrains.Annotations;
using UniRx;

namespace Connect.GUISupport {
	public class ViewStack : IReadOnlyReactiveProperty<ViewModel> {
		readonly ReactiveProperty<ViewModel> _activeView = new ReactiveProperty<ViewModel>();
		readonly Stack<ViewModel> _stack = new Stack<ViewModel>();

		public ViewStack(string debugName) {
			// Skip(1) drops the value replayed on subscribe, so only changes are logged.
			this.Skip(1).Subscribe(vm => Log.Debug("{viewStack} -> {x}", debugName, ToString(vm)));
		}

		[NotNull]
		static string ToString([CanBeNull] ViewModel viewModel)
		{
			if (viewModel == null) {
				return "null";
			}
			var compVM = viewModel as CompositeViewModel;
			if (compVM != null) {
				return $"CompositeViewModel ({compVM.ViewModels.Select(ToString).JoinStrings(", ")})";
			}
			return viewModel.GetType().Name;
		}

		public IDisposable Subscribe(IObserver<ViewModel> observer) {
			return _activeView.Subscribe(observer);
		}

		public ViewModel Value => _activeView.Value;

		public bool HasValue => _activeView.HasValue;

		public ReactiveCommand CreateLoadCommand(Func<ViewModel> createViewModelFunc, IObservable<bool> canExecuteSource = null) {
			var cmd = canExecuteSource != null
				? new ReactiveCommand(canExecuteSource)
				: new ReactiveCommand();
			cmd.Subscribe(_ => Load(createViewModelFunc()));
			return cmd;
		}

		public void Clear() {
			ReplaceStack(null);
		}

		public void Load([CanBeNull] ViewModel viewModel) {
			var stackedViewModel = viewModel as StackedViewModel;
			if (stackedViewModel != null) {
				// A stacked model of the same type as the active one replaces it instead of
				// stacking a second copy.
				if (_activeView.Value?.GetType() == stackedViewModel.GetType()) {
					PopAndDispose();
				}
				Push(stackedViewModel);
				stackedViewModel.GoBackCommand.Subscribe(_ => Pop());
			} else {
				ReplaceStack(viewModel);
			}
		}

		/// <summary>
		/// Pops and disposes entries top first until the stack is empty.
		/// </summary>
		void ReplaceStack(ViewModel viewModel)
		{
			while (PopAndDispose());
			Push(viewModel);
		}

		void Push(ViewModel viewModel) {
			// Null is not pushed but still clears the active view.
			if (viewModel != null) {
				_stack.Push(viewModel);
			}
			_activeView.Value = viewModel;
		}

		public void Pop()
		{
			PopAndDispose();
			// Stack enumeration starts at the top, so this shows the new top, or null once the
			// stack is empty.
			_activeView.Value = _stack.FirstOrDefault();
		}

		bool PopAndDispose()
		{
			if (_stack.Count == 0) {
				return false;
			}
			var value = _stack.Pop();
			value.Dispose();
			return true;
		}
	}
}
