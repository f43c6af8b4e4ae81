/*
 * Contract for objects notified with the user's Guid on login.
 */
using System;

namespace Connect.Common.Interfaces
{
	public interface IAccountLoginListener
	{
		void OnLogin(Guid userID);
	}
}
