/*
 * Runs queued tasks on its own activity thread and reports their results on the main thread.
 * Schedule enqueues a task only when subscribed, ExecuteNext takes one task at a time, and
 * Interrupt closes the queue.
 */
using System;
using Connect.ThreadSupport;
using Connect.Utilities.Collections;
using UniRx;

namespace Connect.Persistence.Internal
{
	internal class DatabaseThread : ActivityThread
	{
		private readonly BlockingQueue<Action> _queue = new BlockingQueue<Action>();

		public IObservable<T> Schedule<T>(Func<T> func)
		{
			return Observable.Create<T>(observer =>
			{
				Action task = () =>
				{
					var result = default(T);
					try
					{
						result = func();
					}
					catch (Exception e)
					{
						observer.OnError(e);
						return;
					}
					observer.OnNext(result);
					observer.OnCompleted();
				};
				_queue.Enqueue(task);
				// Disposing the subscription before the task has run takes it off the queue.
				return Disposable.Create(() => _queue.Remove(task));
			})
			.ObserveOnMainThread();
		}

		protected override void Interrupt()
		{
			_queue.Close();
		}

		protected override bool ExecuteNext()
		{
			// A null from the queue is skipped, not invoked.
			_queue.DequeueBlocking()?.Invoke();
			return true;
		}
	}
}
