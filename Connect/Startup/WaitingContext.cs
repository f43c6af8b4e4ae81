/*
 * Holds a subject whose completion, not any value, marks the optional module query as finished.
 */
using UniRx;

namespace Connect.Startup
{
	public interface IWaitingContext
	{
		ISubject<Unit> OnOptionalModuleQueryCompleted{ get; }
	}

	public class WaitingContext : IWaitingContext
	{
		public ISubject<Unit> OnOptionalModuleQueryCompleted { get; }

		public WaitingContext()
		{
			OnOptionalModuleQueryCompleted = new Subject<Unit>();
		}
	}
}
