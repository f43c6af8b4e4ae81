/*
 * Holds the login state and the local user ID as reactive properties, and mirrors each status into
 * NetworkStatus.IsLoggedInToServer. TryLogin loads the stored account and then chooses
 * registration, login, or a session login against the server. Session login attempts repeat while
 * the server is reachable and the status is pending, until one succeeds. CreateAccount stores a
 * server result, marks login successful and notifies restore or creation listeners.
 */
using System;
using Connect.Account.Types;
using Connect.Common.Interfaces;
using Connect.DependencyInjection;
using Connect.Utilities.Assertions;
using Connect.Networking;
using Connect.Persistence.Entities;
using Connect.ServerProxy;
using Connect.ServerProxy._Generated.WebServices;
using Connect.Utilities.ExtensionMethods;
using Connect.Utilities.ExtensionMethods.Reactive;
using UniRx;
using UnityEngine;
using Zenject;

namespace Connect.Account.Internal
{
	internal class AccountService : IAccountService
	{
		[Inject]
		private AccountRepository AccountRepository;
		[Inject]
		private SessionWebService SessionWebService;

		public IObservable<bool> IsLoginComplete
		{
			get
			{
				// True for LoginSuccessful and LoginDeferredOffline; a ReactiveProperty replays
				// its current value, so a new subscriber gets the present answer at once.
				return LoginStatus.Select(s => s == Account.Types.LoginStatus.LoginSuccessful || s == Account.Types.LoginStatus.LoginDeferredOffline);
			}
		}

		public ReactiveProperty<LoginStatus> LoginStatus { get; } = new ReactiveProperty<LoginStatus>(Account.Types.LoginStatus.Uninitialized);
		public ReactiveProperty<Guid?> LocalUserID { get; } = new ReactiveProperty<Guid?>();

		public AccountService()
		{
			// RequiresLogin maps to DeferredLogin like offline login, not to NotLoggedIn.
			LoginStatus.Subscribe(loginStatus =>
			{
				switch (loginStatus)
				{
					case Account.Types.LoginStatus.Uninitialized:
					case Account.Types.LoginStatus.RequiresRegistration:
						NetworkStatus.IsLoggedInToServer.Value = NetworkStatus.LoginType.NotLoggedIn;
						break;
					case Account.Types.LoginStatus.RequiresLogin:
					case Account.Types.LoginStatus.LoginDeferredOffline:
						NetworkStatus.IsLoggedInToServer.Value = NetworkStatus.LoginType.DeferredLogin;
						break;
					case Account.Types.LoginStatus.LoginSuccessful:
						NetworkStatus.IsLoggedInToServer.Value = NetworkStatus.LoginType.LoggedIn;
						break;
					default:
						throw new ArgumentOutOfRangeException("loginStatus", loginStatus, null);
				}
			});
		}

		public void TryLogin()
		{
			AccountRepository
				.GetLocalAccount()
				.Do(account => LocalUserID.Value = account?.UserID)
				.Subscribe(account => TryLogin(account));
		}

		private void TryLogin(Persistence.Entities.Account account)
		{
			if (account == null)
			{
				LoginStatus.Value = Account.Types.LoginStatus.RequiresRegistration;
				return;
			}
			LocalUserID.Value = account.UserID;
			if (account.SessionID == null)
			{
				LoginStatus.Value = Account.Types.LoginStatus.RequiresLogin;
				return;
			}

			// Offline with a session, the user is let in at once as deferred; the session login
			// below waits until the server becomes reachable.
			if (!NetworkStatus.IsServerReachable.Value) LoginStatus.Value = Account.Types.LoginStatus.LoginDeferredOffline;

			// The timer ticks at once and then every 10 seconds, so each tick with a reachable
			// server and a pending status starts a login. LoginStatus is both input and output, so
			// a LoginSuccessful result stops later ticks from passing the filter.
			Observable
				.CombineLatest(LoginStatus, NetworkStatus.IsServerReachable, Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(10)), (loginStatus, isServerReachable, d) => new { loginStatus, isServerReachable })
				.Where(t => t.isServerReachable && t.loginStatus != Account.Types.LoginStatus.LoginSuccessful && t.loginStatus != Account.Types.LoginStatus.RequiresRegistration)
				.Then(d => SessionWebService.Login(account.SessionID.Value))
				.Timeout(TimeSpan.FromSeconds(5))
				.OnErrorRetry<bool>()
				.TakeWhileInclusive(success => !success)
				.Select(success => success ? Account.Types.LoginStatus.LoginSuccessful : Account.Types.LoginStatus.RequiresLogin)
				.Subscribe(LoginStatus);
		}

		public void CreateAccount(AccountWebService.CreateAccountResult result)
		{
			// Only error-free results may be stored.
			Assert.That(result.ErrorMessage == null);

			AccountRepository.CreateAccount(new Persistence.Entities.Account
			{
				UserID = result.UserID,
				SessionID = result.SessionID
			});

			// LocalUserID is set before LoginStatus, so status subscribers already see the new
			// user ID.
			LocalUserID.Value = result.UserID;
			LoginStatus.Value = Account.Types.LoginStatus.LoginSuccessful;

			// Restored accounts notify restore listeners, others notify creation listeners, never
			// both.
			if (result.AccountWasRestored)
			{
				Injector.ResolveAll<IAccountRestoreListener>().ForEach(x => x.OnAccountRestored());
			}
			else
			{
				Injector.ResolveAll<IAccountCreationListener>().ForEach(x => x.OnAccountCreated());
			}
		}
	}
}
