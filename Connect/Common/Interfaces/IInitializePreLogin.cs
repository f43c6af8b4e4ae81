/*
 * Parameterless Initialize contract; it shares IInitializePostLogin's signature, so one method can
 * satisfy both.
 */
namespace Connect.Common.Interfaces
{
	public interface IInitializePreLogin
	{
		void Initialize();
	}
}
