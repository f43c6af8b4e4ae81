/*
 * Creates a view stack named "Safe" and, in its Zenject inject method, loads a Safe view model
 * built by the injected builder.
 */
using Connect.GUISupport;
using Zenject;
using Connect.Safe.ViewModels;

namespace Connect.Safe
{
	public class SafeViewStack : ViewStack
	{
		[Inject]
		ViewModels.Safe.Builder SafeBuilder;

		public SafeViewStack() : base("Safe") {}

		[Inject]
		void Init()
		{
			Load(SafeBuilder.Build());
		}
	}
}
