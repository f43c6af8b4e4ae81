/*
 * Drives the login flow before login starts. Once a non-debug update has finished, the loading
 * screen has appeared and the relevant assets have downloaded, it asks the account service to log
 * in. Each local user ID reaching its subscription triggers all login listeners and then all
 * post-login initializers. Login status changes drive the screen stack: needing registration or
 * login pushes an account creation screen, while success or deferred offline login clears the
 * stack.
 */
using System;
using Connect.Account.Types;
using Connect.Account.ViewModels;
using Connect.AssetLoader;
using Connect.AutoUpdater;
using Connect.GUISupport;
using Connect.Common.Interfaces;
using Connect.DependencyInjection;
using Connect.ScreenSpace;
using Connect.ScreenSpace.ViewModels;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;
using UnityEngine;
using Zenject;

namespace Connect.Account.Internal
{
	internal class AccountInitializer : IInitializePreLogin
	{
		[Inject]
		private IAutoUpdaterService AutoUpdaterService;
		[Inject]
		private AccountService AccountService;
		[Inject]
		Account.ViewModels.AccountCreation.Builder AccountCreationBuilder;
		[Inject]
		Account.ViewModels.AccountCreationByEmail.Builder AccountCreationByEmailBuilder;
		[Inject]
		private ScreenSpaceViewStack ScreenSpaceViewStack;
		[Inject]
		private IAssetLoaderService AssetLoaderService;

		public void Initialize()
		{
			// the account screens follow the loading screen, once it has downloaded the relevant assets
			AutoUpdaterService.Update.Where(t => t != UpdateType.debug)
				.Then(_ => ScreenSpaceViewStack.OfType<LoadingScreen>().First())
				.Then(_ => AssetLoaderService.HasDownloadedRelevantAssets().FirstTrue())
				.Subscribe(() => AccountService.TryLogin());

			// For every emitted ID, login listeners run before post-login initializers.
			AccountService.LocalUserID.SelectValue().Subscribe(localUserID =>
			{
				Injector.ResolveAll<IAccountLoginListener>().ForEach(x => x.OnLogin(localUserID));
				Injector.ResolveAll<IInitializePostLogin>().ForEach(x => x.Initialize());
			});

			AccountService.LoginStatus.Subscribe(loginStatus =>
			{
				switch (loginStatus)
				{
					// Uninitialized leaves the screen stack untouched.
					case LoginStatus.Uninitialized:
						break;
					case LoginStatus.RequiresRegistration:
					case LoginStatus.RequiresLogin:
						// Mobile platforms get the AccountCreation screen; other platforms get the
						// email-based one.
						if (Application.isMobilePlatform)
						{
							ScreenSpaceViewStack.Load(AccountCreationBuilder.Build());
						}
						else
						{
							ScreenSpaceViewStack.Load(AccountCreationByEmailBuilder.Build());
						}
						break;
					// Deferred offline login counts as logged in here, so the account screens are
					// cleared just as on success.
					case LoginStatus.LoginDeferredOffline:
					case LoginStatus.LoginSuccessful:
						ScreenSpaceViewStack.Clear();
						break;
					default:
						// Any LoginStatus value not listed above throws.
						throw new ArgumentOutOfRangeException("status", loginStatus, null);
				}
			});
		}
	}
}
