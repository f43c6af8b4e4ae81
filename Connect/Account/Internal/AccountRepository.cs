/*
 * Reads, clears and creates the single locally stored account through the Database helper.
 */
using System;
using System.Linq;
using Connect.Persistence.Contexts;
using Connect.Persistence.Entities;
using Connect.Persistence.Types;
using UniRx;

namespace Connect.Account.Internal
{
	internal class AccountRepository
	{
		public IObservable<Persistence.Entities.Account> GetLocalAccount()
		{
			return Database.Write(db =>
			{
				var accounts = db.Accounts.ToList();
				if (accounts.Count == 0) return null;
				// With two or more stored accounts, all of them are removed and null is returned,
				// as if none existed.
				if (accounts.Count > 1)
				{
					db.RemoveRange(accounts);
					return null;
				}
				return accounts[0];
			});
		}

		public void ClearSessionID()
		{
			Database.Write(db =>
			{
				var account = db.Accounts.SingleOrDefault();
				// With no stored account nothing changes; SingleOrDefault throws if several exist.
				if (account != null) account.SessionID = null;
			});
		}

		public void CreateAccount(Persistence.Entities.Account entity)
		{
			Database.Save(entity);
		}
	}
}
