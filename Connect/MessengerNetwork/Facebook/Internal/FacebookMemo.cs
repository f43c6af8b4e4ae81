/*
 * Builds the Facebook configuration memo on the screen view stack and chooses its screen from the
 * plugin's current status. Uninitialized or offline shows a login form, synchronizing shows a
 * waiting screen, and online shows a logout screen. Each screen is a fresh Memo whose close
 * command clears the stack. Info screens open through the question-mark command, and their back
 * command rebuilds the previous screen. The login button swaps in the waiting screen and runs the
 * plugin's synchronization; once that completes, it either reopens the form with a failure line or
 * closes the memo.
 */
using System;
using Connect.GUISupport;
using Connect.MessengerNetwork.Types;
using Connect.ScreenSpace;
using Connect.ScreenSpace.ViewModels;
using Connect.Translation;
using Connect.Utilities;
using UniRx;
using Zenject;

namespace Connect.MessengerNetwork.Facebook.Internal
{
	class FacebookMemo
	{
		[Inject] private ScreenSpaceViewStack ScreenSpaceViewStack;
		[Inject] private FacebookPlugin FacebookPlugin;

		public void OpenConfiguration ()
		{
			ScreenSpaceViewStack.Load (BuildState ());
		}

		private Memo BuildState ()
		{
			switch (FacebookPlugin.Status.Value) {
			case MessengerNetworkStatus.Uninitialized:
				return BuildCredentialsInput ();
			case MessengerNetworkStatus.Offline:
				return BuildCredentialsInput (true);
			case MessengerNetworkStatus.Synchronizing:
				return BuildSynchronizing ();
			case MessengerNetworkStatus.Online:
				return BuildLogoutOrDeinstall ();
			default:
				// Any status outside the four handled values is rejected with an exception.
				throw new ArgumentOutOfRangeException ();
			}
		}

		/// <summary>
		/// Shorthand for screens with neither a question-mark button nor a back button.
		/// </summary>
		private Memo BuildMemo (params object[] elements)
		{
			return BuildMemo (null, null, elements);
		}

		/// <summary>
		/// The close command is created anew for every screen, so closing always clears the whole
		/// view stack, whichever screen is showing.
		/// </summary>
		private Memo BuildMemo (ReactiveCommand questionMarkCommand, ReactiveCommand goBackCommand, params object[] elements)
		{
			var close = Command.Create (ScreenSpaceViewStack.Clear);

			return new Memo (
				title: "Facebook.MemoTitle".tr (),
				elements: elements,
				closeCommand: close,
				questionMarkCommand: questionMarkCommand,
				goBackCommand: goBackCommand
			);
		}

		/// <summary>
		/// lastLoginFailed only switches on the error line; the fields always start empty and the
		/// keep-logged-in toggle starts on.
		/// </summary>
		private Memo BuildCredentialsInput (bool lastLoginFailed = false)
		{
			var usernameText = new ReactiveProperty<string> ("");
			var passwordText = new ReactiveProperty<string> ("");
			var saveCredentials = new ReactiveProperty<bool> (true);

			var info = ScreenSpaceViewStack.CreateLoadCommand (BuildCredentialsInputInfo);

			// The command reads the bound properties when it runs, so it uses what the user typed.
			// Offline after completion means the plugin rejected the login, because
			// FacebookPlugin.Synchronize sets that status on failure.
			var login = Command.Create<Unit> (() => {

				// show loading
				ScreenSpaceViewStack.Load (BuildSynchronizing ());

				// start new synchronization
				return FacebookPlugin.Synchronize (usernameText.Value, passwordText.Value, saveCredentials.Value)
					.DoOnCompleted (() => {

						// if login was unsuccessful (invalid credentials), show login prompt again
						if (FacebookPlugin.Status.Value == MessengerNetworkStatus.Offline)
							ScreenSpaceViewStack.Load (BuildCredentialsInput (true));

						// else close memo
						else
							ScreenSpaceViewStack.Clear ();
					});
			});

			return BuildMemo (info, null,
				new Memo.Element.ImageSmallCentered ("Sprites.MessengerIcons.FacebookColored"),
				new Memo.Element.SingleLineText (lastLoginFailed ? "Facebook.Login.LoginFailed".tr () : ""),
				new Memo.Element.LabelInputField ("Facebook.Login.Email".tr (), usernameText,
					Memo.Element.LabelInputField.InputType.Email),
				new Memo.Element.LabelInputField ("Facebook.Login.Password".tr (), passwordText,
					Memo.Element.LabelInputField.InputType.Password),
				new Memo.Element.ImageTextButtonRight ("Sprites.MemoIcons.Checkmark", "Facebook.Login.Login".tr (),
					login),
				new Memo.Element.LabelToggleButton ("Facebook.Login.KeepMeLoggedIn".tr (), saveCredentials)
			);
		}

		private Memo BuildCredentialsInputInfo ()
		{
			// Going back builds a new form, so text typed before the info screen opened is lost
			// and no failure line is shown.
			var back = ScreenSpaceViewStack.CreateLoadCommand (() => BuildCredentialsInput ());

			return BuildMemo (null, back,
				new Memo.Element.MultiLineText ("Facebook.LoginInfo".tr ()));
		}

		private Memo BuildSynchronizing ()
		{
			return BuildMemo (
				new Memo.Element.ImageSmallCentered ("Sprites.MessengerIcons.FacebookColored"),
				new Memo.Element.MultiLineText ("Facebook.Synchronizing".tr ())
			);
		}

		private Memo BuildLogoutOrDeinstall ()
		{
			// Erases the stored credentials and then shows an empty login form.
			var logout = Command.Create (() => {
				FacebookPlugin.ClearCredentials ();
				ScreenSpaceViewStack.Load (BuildCredentialsInput ());
			});

			var info = ScreenSpaceViewStack.CreateLoadCommand (BuildLogoutOrDeinstallInfo);

			return BuildMemo (info, null,
				new Memo.Element.ImageSmallCentered ("Sprites.MessengerIcons.FacebookColored"),
				new Memo.Element.ImageTextButtonCentered ("Sprites.MemoIcons.Logout", "Facebook.Logout.Logout".tr (),
					logout)
			);
		}

		private Memo BuildLogoutOrDeinstallInfo ()
		{
			// Going back rebuilds the logout screen from the same method that produced it.
			var back = ScreenSpaceViewStack.CreateLoadCommand (BuildLogoutOrDeinstall);

			return BuildMemo (null, back,
				new Memo.Element.MultiLineText ("Facebook.LogoutInfo".tr ()));
		}
	}
}
