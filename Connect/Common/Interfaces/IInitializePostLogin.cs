/*
 * Contract exposing one parameterless Initialize method for post-login setup.
 */
namespace Connect.Common.Interfaces
{
	public interface IInitializePostLogin
	{
		void Initialize();
	}
}
