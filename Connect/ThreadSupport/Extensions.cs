/*
 * Defers each subscription to the next main-thread update through MainThread.Queue. Disposing the
 * subscription first means it never subscribes, and a successful subscribe returns true, which
 * limits this to one per frame.
 */
using UniRx;

namespace Connect.ThreadSupport
{
    public static class Extensions
    {
        public static IObservable<T> MaxOneSubscriptionPerFrame<T>(this IObservable<T> @this)
        {
            return Observable.Create<T>(observer =>
            {
                var disposable = new CompositeDisposable();
                MainThread.Queue.Enqueue(() =>
                {
                    if (disposable.IsDisposed) return false;
                    disposable.Add(@this.Subscribe(observer));
                    return true;
                });
                return disposable;
            });
        }
    }
}
