/*
 * Contract receiving the previous and current integer version numbers on update.
 */
namespace Connect.Common.Interfaces
{
	public interface IAppUpdateListener
	{
		void OnAppUpdated(int previousVersion, int currentVersion);
	}
}
