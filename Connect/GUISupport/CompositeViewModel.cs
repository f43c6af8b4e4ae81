/*
 * Merges several view models into one so that a single slot can hold them. ViewStack and the As
 * extension look inside the merged model.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace Connect.GUISupport {
	public class CompositeViewModel : ViewModel
	{
		public ViewModel[] ViewModels { get; }

		/// <summary>
		/// Private, so instances come only from Compose, which wraps two or more models.
		/// </summary>
		CompositeViewModel(ViewModel[] viewModels) {
			ViewModels = viewModels;
		}

		[CanBeNull]
		public static ViewModel Compose([NotNull] IEnumerable<ViewModel> viewModels) { 
			return Compose(viewModels.ToArray());
		}


		[CanBeNull]
		public static ViewModel Compose([NotNull] params ViewModel[] viewModels) {
			// Empty input gives null, and a single model is returned unwrapped.
			if (viewModels.Length == 0) {
				return null;
			}
			if (viewModels.Length == 1) {
				return viewModels[0];
			}
			return new CompositeViewModel(viewModels);
		}
	}
}
