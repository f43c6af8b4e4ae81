/*
 * Start screen view model whose two commands push an account creation screen or a login screen
 * onto the screen-space view stack.
 */
using Connect.GUISupport;
using Zenject;
using Connect.Translation;
using Connect.ScreenSpace;
using Connect.Utilities.ExtensionMethods;
using UniRx;

namespace Connect.Account.ViewModels
{
	public class StartPage : ViewModel
	{
		public ReactiveCommand CreateAccountCommand { get; private set; }
		public ReactiveCommand LoginCommand { get; private set; }

		internal class Builder
		{
			[Inject]
			private AccountCreation.Builder AccountCreationBuilder;
			[Inject]
			private Login.Builder LoginBuilder;
			[Inject]
			private ScreenSpaceViewStack ScreenSpaceViewStack;

			public StartPage Build()
			{
				var viewModel = new StartPage();

				// Each builder's Build method is passed as a delegate, not called here.
				viewModel.CreateAccountCommand = ScreenSpaceViewStack.CreateLoadCommand(AccountCreationBuilder.Build);
				// Only the login command passes Observable.Return(false) as a second argument to
				// CreateLoadCommand.
				viewModel.LoginCommand = ScreenSpaceViewStack.CreateLoadCommand(LoginBuilder.Build, Observable.Return(false));

				return viewModel;
			}
		}
	}
}
