namespace Connect.Common.Interfaces
{
	/// <summary>
	/// Implementers run after the login procedure, once an account has been created.
	/// </summary>
	public interface IAccountCreationListener
	{
		/// <summary>
		/// Called after a new account is created, after the login procedure.
		/// </summary>
		void OnAccountCreated();
	}
}
