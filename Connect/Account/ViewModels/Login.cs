/*
 * View model for a login form with a telephone number, password, status message and login button.
 */
using Connect.GUISupport;
using Connect.GUISupport.FormElements;
using Connect.Translation;
using Connect.Utilities.ExtensionMethods;
using UniRx;

namespace Connect.Account.ViewModels
{
	public class Login : StackedViewModel
	{
		public ReactiveProperty<string> StatusMessage { get; }
		public FormElementInput TelephoneNumber { get; }
		public FormElementInput Password { get; }
		public FormElementLabelButton LoginButton { get; }

		/// <summary>
		/// StartPage injects this builder to create the login screen.
		/// </summary>
		internal class Builder
		{
			public Login Build()
			{
				return new Login();
			}
		}
	}
}
