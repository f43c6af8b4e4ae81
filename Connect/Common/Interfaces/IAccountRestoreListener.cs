namespace Connect.Common.Interfaces
{
	/// <summary>
	/// Implementers run after the login procedure, once an account has been restored.
	/// </summary>
	public interface IAccountRestoreListener
	{
		/// <summary>
		/// Called after an account was restored, after the login procedure.
		/// </summary>
		void OnAccountRestored();
	}
}
