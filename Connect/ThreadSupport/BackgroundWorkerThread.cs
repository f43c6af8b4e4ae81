/*
 * Runs queued actions one at a time on a named background thread. An exception from a task goes to
 * Exceptions and does not stop the thread, and a null task ends the loop. The generic Enqueue
 * wraps a function as an observable: the task is queued on subscribe, and its result or error is
 * delivered on the main thread. Disposing the subscription before the task runs removes it from
 * the queue.
 */
using System;
using System.Threading;
using Connect.Utilities.Collections;
using UniRx;

namespace Connect.ThreadSupport
{
    public static class BackgroundWorkerThread
    {
        // ReSharper disable once InconsistentNaming
        private static readonly BlockingQueue<Action> Tasks = new BlockingQueue<Action>();
        public static readonly Subject<Exception> Exceptions = new Subject<Exception>();

        public enum State
        {
            Stopped,
            Started,
            Working
        }

        /// <summary>
        /// Each call starts another thread that takes tasks from the same queue, so calling this
        /// twice lets tasks run concurrently.
        /// </summary>
        public static void Start()
        {
            new Thread(() =>
            {
                Thread.CurrentThread.Name = "Background Tasks";
                while (true)
                {
                    var task = Tasks.DequeueBlocking();
                    if (task == null) break;
                    try
                    {
                        task();
                    }
                    catch (Exception e)
                    {
                        Exceptions.OnNext(e);
                    }
                }
            }).Start();
        }

        public static void Enqueue(Action action)
        {
            Tasks.Enqueue(action);
        }

        public static IObservable<T> Enqueue< T>(Func<T> func)
        {
            return Observable.Create<T>(observer =>
            {
                Action task = () =>
                {
                    T result;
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
                Tasks.Enqueue(task);
                return Disposable.Create(() => Tasks.Remove(task));
            }).ObserveOnMainThread();
        }
    }
}
