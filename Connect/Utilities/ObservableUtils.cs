/*
 * Reactive helpers built on UniRx: a per-frame Unit stream, background work that polls a
 * cancellation flag, two-stream buffering over a time window, boolean combinators, and sequential
 * chaining of observables. Each helper that keeps state creates it inside Observable.Create, so
 * every subscription gets its own buffers, flags and disposables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Connect.Utilities.ExtensionMethods.Reactive;

namespace Connect.Utilities
{
    public static class ObservableUtils
    {
        public static IObservable<Unit> EveryUpdate() =>
            Observable.EveryUpdate().SelectUnit();
        
        public static IObservable<T> CancelableInBackground<T>(Action<IObserver<T>, ICancelable> action) =>
            Observable.Create<T>(observer =>
            {
                var d = new BooleanDisposable();
                // Observable.Start runs the action off the calling thread. The action pushes
                // values to the observer itself, and completion or its exception is forwarded
                // after it returns.
                Observable.Start(() => action(observer, d))
                .Subscribe(_ => {},
                           ex => observer.OnError(ex),
                           () => observer.OnCompleted());
                // Disposing only sets the flag, so the action stops only if it checks IsCancelled.
                return d;
            });
        
        public static IObservable<TR> CombineBuffered<T1, T2, TR>(TimeSpan bufferDuration, 
                                                                  IObservable<T1> observable1, 
                                                                  IObservable<T2> observable2,
                                                                  Func<List<T1>, List<T2>, TR> combineFunc) =>
            Observable.Create<TR>(observer =>
            {
                var timerDisposable = new BooleanDisposable();
                var buffer1 = new List<T1>();
                var buffer2 = new List<T2>();
                // The first value on either source opens a window of bufferDuration, and values
                // from both sources collect until the timer fires. With 100 ms, a at 0 ms, b at 30
                // ms and a at 60 ms, the call at 100 ms is combineFunc([a, a], [b]).
                var timerActive = false;
                
                Action startTimer = () => 
                {
                    // A timer is already running for this window, so later values only join the
                    // current buffers.
                    if (timerActive) return;
                    timerActive = true;
                    Observable.Timer(bufferDuration)
                    .TakeWhile(_ => !timerDisposable.IsDisposed)
                    .Select(_ => combineFunc(buffer1, buffer2))
                    .Do(_ => 
                    {
                        // The buffers are replaced rather than cleared, so the lists already
                        // handed to combineFunc are not changed later. Clearing the flag lets the
                        // next value open a new window.
                        buffer1 = new List<T1>();
                        buffer2 = new List<T2>();
                        timerActive = false;
                    }).Subscribe(v => observer.OnNext(v));
                };
                
                IDisposable observable1Disposable = observable1.Subscribe(v => 
                {
                    startTimer();
                    buffer1.Add(v);
                });
                
                IDisposable observable2Disposable = observable2.Subscribe(v => 
                {
                    startTimer();
                    buffer2.Add(v);
                });
                
                return Disposable.Create(() => 
                {
                    // This stops a pending window from emitting after the subscription is
                    // disposed.
                    timerDisposable.Dispose();
                    observable1Disposable.Dispose();
                    observable2Disposable.Dispose();
                });
            });
            
        public static IObservable<bool> AllTrue(params IObservable<bool>[] conditions)
        =>
                Observable.CombineLatest(conditions)
                .Select(c => c.All(x => x));

        public static IObservable<bool> AnyTrue(params IObservable<bool>[] conditions)
        =>
                Observable.CombineLatest(conditions)
                .Select(c => c.Any(x => x));
        
        
        public static IObservable<TR> Chain<T, TR>(IEnumerable<T> items, Func<T, IObservable<TR>> continueFunc)
        =>
            Observable.Create<TR>(observer =>
            {
                // The items are copied to a list at subscription, so later changes to the source
                // sequence are not seen.
                var itemsList = items.ToList();
                var disposables = new CompositeDisposable();
                Chain(observer, itemsList, disposables, continueFunc);
                return disposables;
            });
        
        private static void Chain<T, TR>(IObserver<TR> observer,
                                         IEnumerable<T> itemsList,
                                         CompositeDisposable disposables,
                                         Func<T, IObservable<TR>> continueFunc)
        {
            // An empty list completes at once; this is also the step after the last item.
            if (!itemsList.Any())
            {
                observer.OnCompleted();
                return;
            }
            // The next item's observable is subscribed only when the current one completes, so the
            // steps run one after another. Each subscription goes into the shared composite, so
            // disposing the result stops the running step.
            disposables.Add(continueFunc(itemsList.First()).DoOnCompleted(() => Chain(observer, itemsList.Skip(1), disposables, continueFunc))
                                                                   .Subscribe(val => observer.OnNext(val)));
        }

    }
}
