/*
 * Public contract exposing an observable stream of whether login has completed.
 */
using System;
using Connect.Account.Types;
using UniRx;

namespace Connect.Account
{
	public interface IAccountService
	{
		IObservable<bool> IsLoginComplete { get; }
	}
}
