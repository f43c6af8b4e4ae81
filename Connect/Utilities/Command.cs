/*
 * Factory helpers that build UniRx ReactiveCommand instances, optionally gated by a can-execute
 * observable and paired with a handler through WithSubscription. The overloads that take a
 * function returning an observable keep a private ReactiveProperty<bool> busy flag. The flag is
 * set false when the command runs and set true again on the first value, the error or the
 * completion of the returned observable, so the command is blocked while that work is pending. The
 * single-use variants clear their flag on the first run and never set it back.
 */
using System;
using UniRx;
using Connect.Utilities.ExtensionMethods.Reactive;

namespace Connect.Utilities
{
    public static class Command
    {
        public static ReactiveCommand Create() =>
            new ReactiveCommand();
        
        public static ReactiveCommand<T> Create<T>() =>
            new ReactiveCommand<T>();
        
        public static ReactiveCommand Create(Action action) =>
            new ReactiveCommand().WithSubscription(action);
        
        public static ReactiveCommand<T> Create<T>(Action<T> action) =>
            new ReactiveCommand<T>().WithSubscription(action);
        
        public static ReactiveCommand Create(bool canExecute, Action action)
        {
            // A false flag returns a command fed Observable.Return(false), and the action is not
            // attached at all.
            if (!canExecute) return CreateDisabled();
            else return Create(action);
        }
        
        public static ReactiveCommand Create(IObservable<bool> canExecuteSource, Action action) =>
            new ReactiveCommand(canExecuteSource).WithSubscription(action);
        
        public static ReactiveCommand<T> Create<T>(IObservable<bool> canExecuteSource, Action<T> action) =>
            new ReactiveCommand<T>(canExecuteSource).WithSubscription(action);
        
        public static ReactiveCommand Create(IObservable<bool> canExecuteSource) =>
            new ReactiveCommand(canExecuteSource);
        
        public static ReactiveCommand<T> Create<T>(IObservable<bool> canExecuteSource) =>
            new ReactiveCommand<T>(canExecuteSource);
        
        public static ReactiveCommand Create(IObservable<Action> actionSource)
        {
            // ToReactiveProperty subscribes to the source at once, and Value stays default until
            // the first action arrives.
            var actionProp = actionSource.ToReactiveProperty();
            // The lambda reads Value at execution time, so each run invokes whichever action was
            // emitted most recently.
            return Create(actionProp.IsNotNull(), () => actionProp.Value());
        }
        
        public static ReactiveCommand<T> Create<T>(IObservable<Action<T>> actionSource)
        {
            var actionProp = actionSource.ToReactiveProperty();
            return Create<T>(actionProp.IsNotNull(), t => actionProp.Value(t));
        }
        
        public static ReactiveCommand Create<TR>(Func<IObservable<TR>> action)
        {
            var canExecute = new ReactiveProperty<bool>(true);
            return Create(canExecute, () =>
            {
                // The flag is cleared before the work starts, so a second execute that arrives
                // during the call is already refused.
                canExecute.Value = false;
                // A source that emits several values reopens the command on its first value, not
                // only when it finishes.
                action().Subscribe(_ => canExecute.Value = true, _ => canExecute.Value = true, () => canExecute.Value = true);
            });
        }
        
        public static ReactiveCommand<T> Create<T, TR>(Func<T, IObservable<TR>> action)
        {
            var canExecute = new ReactiveProperty<bool>(true);
            return Create<T>(canExecute, value =>
            {
                canExecute.Value = false;
                action(value).Subscribe(_ => canExecute.Value = true, _ => canExecute.Value = true, () => canExecute.Value = true);
            });
        }
        
        public static ReactiveCommand Create<TR>(IObservable<bool> canExecuteSource, Func<IObservable<TR>> action)
        {
            var canExecute = new ReactiveProperty<bool>(true);
            // The command can execute only while the outer source is true and no earlier run is
            // still pending.
            return Create(canExecuteSource.And(canExecute), () =>
            {
                canExecute.Value = false;
                action().Subscribe(_ => canExecute.Value = true, _ => canExecute.Value = true, () => canExecute.Value = true);
            });
        }
        
        public static ReactiveCommand<T> Create<T, TR>(IObservable<bool> canExecuteSource, Func<T, IObservable<TR>> action)
        {
            var canExecute = new ReactiveProperty<bool>(true);
            return Create<T>(canExecuteSource.And(canExecute), value =>
            {
                canExecute.Value = false;
                action(value).Subscribe(_ => canExecute.Value = true, _ => canExecute.Value = true, () => canExecute.Value = true);
            });
        }
        
        public static ReactiveCommand CreateDisabled() =>
            new ReactiveCommand(Observable.Return(false));
        
        public static ReactiveCommand<T> CreateDisabled<T>() =>
            new ReactiveCommand<T>(Observable.Return(false));
        
        /// <summary>
        /// With a null action the command only disables itself; after one execute it stays
        /// disabled.
        /// </summary>
        public static ReactiveCommand CreateSingleUse(Action action = null)
        {
            var canExecute = new ReactiveProperty<bool>(true);
            return new ReactiveCommand(canExecute).WithSubscription(() => {
                canExecute.Value = false;
                action?.Invoke();
            });
        }
        
        public static ReactiveCommand<T> CreateSingleUse<T>(Action<T> action = null)
        {
            var canExecute = new ReactiveProperty<bool>(true);
            return new ReactiveCommand<T>(canExecute).WithSubscription(t => {
                canExecute.Value = false;
                action?.Invoke(t);
            });
        }
        
    }
}
