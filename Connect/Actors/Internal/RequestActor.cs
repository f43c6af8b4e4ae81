/*
 * One-shot actor that forwards the first message of type T to an observer and then completes it.
 */
using Google.Protobuf;
using UniRx;

namespace Connect.Actors.Internal
{
	internal class RequestActor<T> : IActor where T : class, IMessage
	{
		public RequestActor(IObserver<T> observer)
		{
			Observer = observer;
		}

		public void SetupContext(IActorContext ctx)
		{
			ctx.Handle<T>(t =>
				{
					Observer.OnNext(t);
					Observer.OnCompleted();
				});
		}

		private IObserver<T> Observer { get; }
	}
}
