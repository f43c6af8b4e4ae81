/*
 * Login states, from not yet checked, through needing registration or login, to logged in.
 */
namespace Connect.Account.Types
{
	public enum LoginStatus
	{
		Uninitialized,
		RequiresRegistration,
		RequiresLogin,
		LoginDeferredOffline,
		LoginSuccessful,
	}
}
