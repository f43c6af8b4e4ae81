// Small replacement of UniRx's API written for this project (not UniRx's code): reactive commands.
using System;

namespace UniRx
{
    /// <summary>
    /// An observable of the parameters it is executed with. Execute notifies the subscribers (on the calling thread)
    /// only while CanExecute is true; CanExecute follows the canExecute source, starting at initialValue.
    /// </summary>
    public class ReactiveCommand<T> : IObservable<T>, IDisposable
    {
        readonly Subject<T> trigger = new Subject<T>();
        readonly ReactiveProperty<bool> canExecute;
        readonly IDisposable canExecuteSubscription;

        public ReactiveCommand()
        {
            canExecute = new ReactiveProperty<bool>(true);
            canExecuteSubscription = Disposable.Empty;
        }

        public ReactiveCommand(IObservable<bool> canExecuteSource, bool initialValue = true)
        {
            canExecute = new ReactiveProperty<bool>(initialValue);
            canExecuteSubscription = canExecuteSource.Subscribe(new CanExecuteObserver(canExecute));
        }

        public IReadOnlyReactiveProperty<bool> CanExecute => canExecute;

        bool isDisposed;

        /// <summary>Notifies the subscribers if the command can execute; returns whether it did.</summary>
        public bool Execute(T parameter)
        {
            if (isDisposed || !canExecute.Value) return false;
            trigger.OnNext(parameter);
            return true;
        }

        public IDisposable Subscribe(IObserver<T> observer) => trigger.Subscribe(observer);

        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            canExecuteSubscription.Dispose();
            canExecute.Dispose();
            trigger.OnCompleted();
        }

        sealed class CanExecuteObserver : IObserver<bool>
        {
            readonly ReactiveProperty<bool> target;
            public CanExecuteObserver(ReactiveProperty<bool> target) { this.target = target; }
            public void OnNext(bool value) { target.Value = value; }
            public void OnError(Exception error) { UnityEngine.Debug.LogException(error); }
            public void OnCompleted() { }
        }
    }

    /// <summary>A command without a parameter.</summary>
    public class ReactiveCommand : ReactiveCommand<Unit>
    {
        public ReactiveCommand() { }

        public ReactiveCommand(IObservable<bool> canExecuteSource, bool initialValue = true)
            : base(canExecuteSource, initialValue) { }

        public bool Execute() => Execute(Unit.Default);
    }
}
